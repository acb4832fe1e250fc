/*
 * Carries one focus change for a web view component: which component it is, and whether that
 * component is losing focus rather than gaining it.
 */
using System;

namespace Awesomium.Unity
{
    public delegate void ComponentFocusedEventHandler(ComponentFocusedEventArgs e);

    public class ComponentFocusedEventArgs : EventArgs
    {
        public ComponentFocusedEventArgs(WebUIComponent view, bool unfocus)
        {
            View = view;
            Unfocus = unfocus;
        }

        public WebUIComponent View { get; private set; }

        public bool Unfocus { get; private set; }
    }
}
