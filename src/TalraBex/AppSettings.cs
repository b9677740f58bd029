using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TalraBex
{
    /// <summary>
    /// Owns the registry helper, the recent-images list and the saving of the main form's window
    /// state. The list is loaded as soon as this object is built.
    /// </summary>
    class appSettings : Component
    {
        public clsRegistry Registry;
        public MRU MRUs;
        private EventHandler MruClick;
        private PersistWindowState m_windowState;

        public appSettings(Form frmMain)
        {
            Registry = new clsRegistry();
            // Menu items get this class's handler, which passes clicks on to the one given to
            // SetMruClickEvent, so that handler can be set after the list is built.
            MRUs = new MRU(new EventHandler(MruMenuItem_Click));

            m_windowState = new PersistWindowState();
            m_windowState.Parent = frmMain;

            m_windowState.LoadStateEvent += new PersistWindowState.WindowStateDelegate(LoadState);
            m_windowState.SaveStateEvent += new PersistWindowState.WindowStateDelegate(SaveState);

            MRUs.Load();
        }

        private void LoadState(Object sender, RegistryKey key)
        {
        }

        /// <summary>
        /// Runs while the form closes, so the recent list is written again at exit as well as after
        /// each change.
        /// </summary>
        private void SaveState(Object sender, RegistryKey key)
        {
            // Save your application settings here

            MRUs.Save();
        }

        public void SetMruClickEvent(EventHandler mruEventH)
        {
            MruClick = mruEventH;
        }

        private void MruMenuItem_Click(object sender, EventArgs e)
        {
            // Until SetMruClickEvent has been called, a click on a recent item does nothing.
            if (MruClick != null) { MruClick(sender, e); }
        }
    }


    class MRU
    {
        private EventHandler MruClick;
        private Collection<string> items = null;
        private int maxItems = 12;

        public MRU(EventHandler EvH)
        {
            MruClick = EvH;
        }

        public Collection<string> Items
        {
            get { return items; }
        }

        public int MaxItems
        {
            get { return maxItems; }
            set { maxItems = value; }
        }

        public void Load()
        {
            items = new Collection<string>();

            Microsoft.Win32.RegistryKey key = System.Windows.Forms.Application.UserAppDataRegistry.OpenSubKey("MRU");
            if (key != null)
            {
                Microsoft.Win32.RegistryKey Setkey = key.OpenSubKey("Settings");
                if (Setkey != null)
                {
                    // The cast needs Max stored as an integer, which is how Save writes it.
                    MaxItems = (int)Setkey.GetValue("Max");
                    Setkey.Close();
                }

                // Value names are "0", "1", ... in list order; the registry need not return them so.
                string[] keys = key.GetValueNames().OrderBy(k => Convert.ToInt32(k)).ToArray();

                foreach (string k in keys)
                {
                    Items.Add(key.GetValue(k).ToString());
                }

                key.Close();
            } //if(key != null)


            // Keeps at most MaxItems - 1 entries, leaving room for one Insert; with Max 12, eleven
            // survive the load.
            while (Items.Count > MaxItems - 1)
            {
                Items.RemoveAt(Items.Count - 1);
            }
        }


        /// <summary>
        /// Deleting the whole key first means no old value name from a longer list is left behind.
        /// Entries are then written as "0", "1", ... in list order.
        /// </summary>
        public void Save()
        {
            Microsoft.Win32.RegistryKey key = System.Windows.Forms.Application.UserAppDataRegistry.OpenSubKey("MRU");
            if (key != null)
            {
                key.Close();
                System.Windows.Forms.Application.UserAppDataRegistry.DeleteSubKeyTree("MRU");
            }

            key = System.Windows.Forms.Application.UserAppDataRegistry.CreateSubKey("MRU");
            Microsoft.Win32.RegistryKey Setkey = key.CreateSubKey("Settings");

            Setkey.SetValue("Max", MaxItems);
            Setkey.Close();

            int i = 0;
            foreach (string item in Items)
            {
                key.SetValue(i.ToString(), item);
                i++;
            }

            key.Close();
        }

        public void Insert(string fileName)
        {
            // Trimming to MaxItems - 1 before the insert caps the list at MaxItems: 12 becomes 11,
            // and the insert brings it back to 12.
            while (Items.Count > MaxItems - 1)
            {
                Items.RemoveAt(Items.Count - 1);
            }

            // A name already in the list is moved to the front, never held twice.
            if (Items.Contains(fileName))
            {
                Items.Remove(fileName);
                Items.Insert(0, fileName);
            }
            else
            {
                Items.Insert(0, fileName);
            }

            // Every Insert and Remove writes the registry at once.
            Save();
        }

        public void Remove(string fileName)
        {
            if (Items.Contains(fileName))
            {
                Items.Remove(fileName);
            }

            Save();
        }

        /// <summary>
        /// Rebuilds the menu from the list. The access keys &amp;1, &amp;2, ... count only files
        /// that still exist. Missing files are dropped from the list but not saved here.
        /// </summary>
        public void UpdateMRUMenu(System.Windows.Forms.ToolStripMenuItem menuItem)
        {
            int i = 0;
            Collection<string> removeItems = new Collection<string>();
            if (Items != null)
            {
                menuItem.DropDownItems.Clear();

                foreach (string item in Items)
                {
                    if (File.Exists(item))
                    {
                        ToolStripMenuItem mfile = new ToolStripMenuItem();
                        i++;
                        mfile.Text = "&" + i.ToString() + " " + item;
                        mfile.Tag = item;
                        mfile.Click += new EventHandler(MruClick);
                        menuItem.DropDownItems.Add(mfile);
                    }
                    else
                    {
                        removeItems.Add(item);
                    }
                }

                // Removed after the loop, because changing a Collection inside its own foreach
                // throws.
                foreach (string itemToRemove in removeItems)
                {
                    Items.Remove(itemToRemove);
                }
            }
        }
    }
}
