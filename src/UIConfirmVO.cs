/*
 * Carries the text, cancel choice and callbacks that UIConfirmBoxMediator applies on refresh.
 */
using System;

public class UIConfirmVO  
{
    public string desc;
    public string oktext;
    public Action okCallback;
    public Action cancelCallback;
    public bool withCancel;
}
