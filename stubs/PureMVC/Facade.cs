// Stand-in for PureMVC's Facade (PureMVC is not available here): keyed facades holding commands, mediators and proxies,
// delivering notifications to the command registered for the name, then to each interested mediator in order of registration.
using System;
using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    public class Facade : IFacade
    {
        static readonly Dictionary<string, Facade> instances = new Dictionary<string, Facade>();
        internal static Facade Default;

        protected string MultitonKey;
        readonly Dictionary<string, Type> commands = new Dictionary<string, Type>();
        readonly Dictionary<string, IMediator> mediators = new Dictionary<string, IMediator>();
        readonly Dictionary<string, List<IMediator>> observers = new Dictionary<string, List<IMediator>>();
        readonly Dictionary<string, IProxy> proxies = new Dictionary<string, IProxy>();

        // A facade made anew under a key takes the place of the one made before (the game makes one per start).
        protected Facade(string key)
        {
            MultitonKey = key;
            instances[key] = this;
            Default = this;
            InitializeController();
        }

        public static IFacade GetInstance(string key)
        {
            Facade f;
            return instances.TryGetValue(key, out f) ? f : new Facade(key);
        }

        /// <summary>
        /// This is the only initializer hook the constructor calls. PureMVC's facade also calls
        /// InitializeModel and InitializeView and builds its controller, model and view in them;
        /// here the facade holds the command, mediator and proxy maps itself, so overriding this
        /// hook sets nothing up.
        /// </summary>
        protected virtual void InitializeController() { }

        public void RegisterCommand(string notificationName, Type commandType) { commands[notificationName] = commandType; }
        public void RemoveCommand(string notificationName) { commands.Remove(notificationName); }
        public bool HasCommand(string notificationName) { return commands.ContainsKey(notificationName); }

        public void RegisterMediator(IMediator mediator)
        {
            if (mediators.ContainsKey(mediator.MediatorName)) return;
            Attach(mediator);
            mediators[mediator.MediatorName] = mediator;
            foreach (string name in mediator.ListNotificationInterests)
            {
                List<IMediator> list;
                if (!observers.TryGetValue(name, out list)) observers[name] = list = new List<IMediator>();
                list.Add(mediator);
            }
            mediator.OnRegister();
        }

        public IMediator RetrieveMediator(string mediatorName)
        {
            IMediator m;
            return mediators.TryGetValue(mediatorName, out m) ? m : null;
        }

        public IMediator RemoveMediator(string mediatorName)
        {
            IMediator m = RetrieveMediator(mediatorName);
            if (m == null) return null;
            foreach (List<IMediator> list in observers.Values) list.Remove(m);
            mediators.Remove(mediatorName);
            m.OnRemove();
            return m;
        }

        public bool HasMediator(string mediatorName) { return mediators.ContainsKey(mediatorName); }

        public void RegisterProxy(IProxy proxy)
        {
            Attach(proxy);
            proxies[proxy.ProxyName] = proxy;
            proxy.OnRegister();
        }

        public IProxy RetrieveProxy(string proxyName)
        {
            IProxy p;
            return proxies.TryGetValue(proxyName, out p) ? p : null;
        }

        public IProxy RemoveProxy(string proxyName)
        {
            IProxy p = RetrieveProxy(proxyName);
            if (p == null) return null;
            proxies.Remove(proxyName);
            p.OnRemove();
            return p;
        }

        public bool HasProxy(string proxyName) { return proxies.ContainsKey(proxyName); }

        public virtual void SendNotification(string notificationName, object body = null, string type = null)
        {
            NotifyObservers(new Notification(notificationName, body, type));
        }

        public virtual void NotifyObservers(INotification notification)
        {
            Type commandType;
            // In PureMVC a command runs as one of the name's observers, in order of registration
            // alongside the mediators; here the registered command always runs first and the
            // mediators after it.
            if (commands.TryGetValue(notification.Name, out commandType))
            {
                ICommand command = (ICommand)Activator.CreateInstance(commandType);
                Attach(command);
                command.Execute(notification);
            }
            List<IMediator> list;
            if (!observers.TryGetValue(notification.Name, out list)) return;
            foreach (IMediator m in list.ToArray())
                if (list.Contains(m)) m.HandleNotification(notification); // one removed meanwhile is skipped
        }

        void Attach(object o)
        {
            Notifier n = o as Notifier;
            if (n != null) n.InitializeNotifier(MultitonKey);
        }
    }
}
