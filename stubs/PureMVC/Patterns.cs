// Stand-in for PureMVC's Notification, Notifier, Mediator, Proxy and SimpleCommand (PureMVC is not available here),
// in the shapes of this game's port (ListNotificationInterests is a property, Proxy has a virtual Reset).
using System;
using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    public class Notification : INotification
    {
        public Notification(string name, object body = null, string type = null) { Name = name; Body = body; Type = type; }
        public string Name { get; private set; }
        public object Body { get; set; }
        public string Type { get; set; }
        public override string ToString() { return "Notification " + Name + " body " + Body + " type " + Type; }
    }

    // Reaches its facade by the key it was registered under, or else the facade made last.
    public class Notifier : INotifier
    {
        protected string MultitonKey;
        public virtual void InitializeNotifier(string key) { MultitonKey = key; }
        protected IFacade Facade { get { return MultitonKey != null ? PureMVC.Patterns.Facade.GetInstance(MultitonKey) : PureMVC.Patterns.Facade.Default; } }
        public virtual void SendNotification(string notificationName, object body = null, string type = null)
        {
            Facade.SendNotification(notificationName, body, type);
        }
    }

    public class SimpleCommand : Notifier, ICommand
    {
        public virtual void Execute(INotification notification) { }
    }

    public class Mediator : Notifier, IMediator
    {
        public Mediator(string mediatorName, object viewComponent = null) { MediatorName = mediatorName; ViewComponent = viewComponent; }
        public string MediatorName { get; protected set; }
        public object ViewComponent { get; set; }
        public virtual IList<string> ListNotificationInterests { get { return new List<string>(); } }
        public virtual void HandleNotification(INotification notification) { }
        public virtual void OnRegister() { }
        public virtual void OnRemove() { }
    }

    public class Proxy : Notifier, IProxy
    {
        public Proxy(string proxyName, object data = null) { ProxyName = proxyName; Data = data; }
        public string ProxyName { get; protected set; }
        public object Data { get; set; }
        public virtual void OnRegister() { }
        public virtual void OnRemove() { }
        public virtual void Reset() { }
    }
}
