using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TalraBex
{
    /// <summary>
    /// Restores its parent form's bounds and window state from the program's registry key when
    /// the form loads, and saves them there when it closes. LoadStateEvent and SaveStateEvent hand
    /// that key on, so the owner can keep its own settings beside them.
    /// </summary>
    class PersistWindowState : Component
    {
        public delegate void WindowStateDelegate(object sender, RegistryKey key);

        public event WindowStateDelegate LoadStateEvent;
        public event WindowStateDelegate SaveStateEvent;

        private Form m_parent;

        public Form Parent
        {
            get { return m_parent; }
            set
            {
                m_parent = value;
                m_parent.Load += new EventHandler(OnLoad);
                m_parent.FormClosing += new FormClosingEventHandler(OnClosing);
            }
        }

        private void OnLoad(object sender, EventArgs e)
        {
            RegistryKey key = Application.UserAppDataRegistry;
            int width = Convert.ToInt32(key.GetValue("Width", 0));
            int height = Convert.ToInt32(key.GetValue("Height", 0));
            if (width > 0 && height > 0)
            {
                m_parent.Bounds = new Rectangle(Convert.ToInt32(key.GetValue("Left", 0)),
                                                Convert.ToInt32(key.GetValue("Top", 0)), width, height);
                FormWindowState state = (FormWindowState)Convert.ToInt32(key.GetValue("WindowState", 0));
                // A form closed while minimized comes back in its normal state.
                if (state != FormWindowState.Minimized)
                    m_parent.WindowState = state;
            }

            if (LoadStateEvent != null) LoadStateEvent(this, key);
        }

        private void OnClosing(object sender, FormClosingEventArgs e)
        {
            RegistryKey key = Application.UserAppDataRegistry;
            Rectangle bounds = m_parent.WindowState == FormWindowState.Normal ? m_parent.Bounds : m_parent.RestoreBounds;
            key.SetValue("Left", bounds.Left);
            key.SetValue("Top", bounds.Top);
            key.SetValue("Width", bounds.Width);
            key.SetValue("Height", bounds.Height);
            key.SetValue("WindowState", (int)m_parent.WindowState);

            if (SaveStateEvent != null) SaveStateEvent(this, key);
        }
    }
}
