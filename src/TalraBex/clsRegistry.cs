using System;
using Microsoft.Win32;
using System.Windows.Forms;


namespace TalraBex
{
    class clsRegistry
    {
        Microsoft.Win32.RegistryKey key;

        //********************************************************************

        public clsRegistry()
        {
            key = System.Windows.Forms.Application.UserAppDataRegistry;
        }

        //********************************************************************

        public string GetKey(string keyName, string defVal = "")
        {
            string value = (string)key.GetValue(keyName, defVal);
            return value;
        }

        public int GetKey(string keyName, int defVal = 0)
        {
            string value = (string)key.GetValue(keyName, defVal.ToString());
            return System.Convert.ToInt32(value);
        }

        //********************************************************************

        public void SetKey(string keyName, string keyValue = "")
        {
            key.SetValue(keyName, keyValue);
        }

        public void SetKey(string keyName, int keyValue = 0)
        {
            key.SetValue(keyName, keyValue.ToString());
        }
    }
}
