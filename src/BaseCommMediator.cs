/*
 * Base for PureMVC mediators that keep a typed view component and build their notification
 * interest list. The constructor calls the virtual AddNotifies. Subclasses register names there,
 * one at a time with AddNotify or in bulk with AddNotifies<T2>, which reads a class's public
 * static string fields.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using PureMVC.Patterns;

public class BaseCommMediator<T>:Mediator
{
    private T m_viewComp;
    private List<string> sListNotificationInterests = new List<string>();

    public BaseCommMediator(string name,T viewComponent):base(name,viewComponent)
    {
        m_viewComp = viewComponent;
        // This runs during base construction, before any subclass constructor body, so overrides
        // must not read fields that body assigns.
        AddNotifies();
    }

    public override IList<string> ListNotificationInterests
    {
        get
        {
            return sListNotificationInterests;
        }
    }

    protected virtual void AddNotifies()
    {

    }

    protected void AddNotify(string notify)
    {
        sListNotificationInterests.Add(notify);
    }

    protected void AddNotifies<T2>()
    {
        Type viewClass = typeof(T2);
        object viewObj = Activator.CreateInstance(viewClass);
        // Const fields are public static, so every string constant of a Notify class is added;
        // duplicate names are not filtered.
        FieldInfo[] fieldInfo = viewClass.GetFields(BindingFlags.Static | BindingFlags.Public);
        for (int i = 0; i < fieldInfo.Length; i++)
        {
            object getValue = fieldInfo[i].GetValue(viewObj);
            if (getValue is string)
            {
                AddNotify(getValue as string);
            }
        }
    }

    public T viewComp 
    {
        get
		{
			return m_viewComp;
		}
    }
    
    public T viewUI
    {
        get
        {
            return m_viewComp;
        }
    }

    public T getUI
    {
        get
        {
            return m_viewComp;
        }
    }
}
