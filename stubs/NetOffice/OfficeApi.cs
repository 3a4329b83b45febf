// Replacement for NetOffice's OfficeApi (see Core.cs): the ribbon's interfaces, which Office hands in,
// the COM add-in object and the command bars of Office 2003 and older.
using System;
using NetOffice.OfficeApi.Enums;

namespace NetOffice.OfficeApi.Enums
{
    public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }

    public enum MsoButtonStyle { msoButtonIconAndCaption = 3 }

    public enum MsoBarPosition { msoBarTop = 1 }

    public enum MsoTriState { msoTrue = -1, msoFalse = 0 }
}

namespace NetOffice.OfficeApi
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public class COMAddIn : COMObject
    {
        public COMAddIn(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        /// <summary>
        /// In this stub the property can only be set, while NetOffice's COMAddIn.Object can also be
        /// read.
        /// </summary>
        public object Object
        {
            set { Com.Object = value; }
        }
    }

    public class CommandBars : COMObject
    {
        public CommandBars(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public CommandBar this[object index] => Wrap<CommandBar>(Com[index]);

        public CommandBar Add(object name, object position, object menuBar, object temporary)
        {
            return Wrap<CommandBar>(Com.Add(name, position, menuBar, temporary));
        }
    }

    public class CommandBar : COMObject
    {
        public CommandBar(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public bool Visible
        {
            set { Com.Visible = value; }
        }

        public CommandBarControls Controls => Wrap<CommandBarControls>(Com.Controls);

        public CommandBarControl FindControl(object type, object id, object tag, object visible, object recursive)
        {
            return CommandBarControls.WrapByKind(this, Com.FindControl(type, id, tag, visible, recursive));
        }

        public void Delete()
        {
            Com.Delete();
        }
    }

    public class CommandBarControls : COMObject
    {
        public CommandBarControls(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public CommandBarControl Add(object type, object id, object parameter, object before, object temporary)
        {
            return WrapByKind(this, Com.Add(type, id, parameter, before, temporary));
        }

        internal static CommandBarControl WrapByKind(COMObject parent, dynamic control)
        {
            if (null == control)
                return null;
            return (int)MsoControlType.msoControlPopup == control.Type
                ? (CommandBarControl)new CommandBarPopup(parent, control)
                : new CommandBarButton(parent, control);
        }
    }

    public class CommandBarControl : COMObject
    {
        public CommandBarControl(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        /// <summary>
        /// Caption, Tag, TooltipText and Visible can only be set in this stub, while NetOffice lets
        /// each of them be read as well.
        /// </summary>
        public string Caption
        {
            set { Com.Caption = value; }
        }

        public string Tag
        {
            set { Com.Tag = value; }
        }

        public string TooltipText
        {
            set { Com.TooltipText = value; }
        }

        public bool Visible
        {
            set { Com.Visible = value; }
        }

        public void Delete()
        {
            Com.Delete();
        }
    }

    public delegate void CommandBarButton_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBarButton : CommandBarControl
    {
        public CommandBarButton(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public MsoButtonStyle Style
        {
            set { Com.Style = value; }
        }

        public stdole.Picture Picture
        {
            set { Com.Picture = value; }
        }

        public stdole.Picture Mask
        {
            set { Com.Mask = value; }
        }

        /// <summary>Subscribes to the control's click.</summary>
        public event CommandBarButton_ClickEventHandler ClickEvent
        {
            // Each handler gets a new CancelDefault of false, and whatever it sets there is
            // dropped, unlike Office, which reads it back to decide whether the control's built-in
            // action still runs.
            add
            {
                Com.Click += new Action(() =>
                {
                    var cancelDefault = false;
                    value(this, ref cancelDefault);
                });
            }
            // Removing a handler does nothing in this stub, unlike NetOffice, which unsubscribes
            // it.
            remove { }
        }
    }

    public class CommandBarPopup : CommandBarControl
    {
        public CommandBarPopup(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public CommandBarControls Controls => Wrap<CommandBarControls>(Com.Controls);
    }
}
