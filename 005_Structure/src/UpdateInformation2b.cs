/*
 * UpdateInformation2b extends the update record with a key/value option store held in two parallel
 * arrays. SetOption overwrites the value for an existing key or grows both arrays by one, and
 * ClearOptions drops both arrays. Keys are matched with string ==, which is ordinal and
 * case-sensitive.
 */
using System;
using System.Collections.Generic;

namespace Structure
{
    [Serializable]
    public class UpdateInformation2b : UpdateInformation
    {
        private string[] Keys;
        private object[] Values;

        /// <summary>
        /// Returns null both when the key is missing and when the key was stored with a null value.
        /// </summary>
        public object GetOption(string key)
        {
            if (Keys != null & Values != null)
                for (int T = 0; T < Keys.Length; T++)
                    if (Keys[T] == key)
                        return Values[T];
            return null;
        }
        public void SetOption(string key, object value)
        {
            if (Keys != null & Values != null)
            {
                // Overwrites the value of the first matching key and returns, so keys never
                // repeat.
                for (int T = 0; T < Keys.Length; T++)
                {
                    if (Keys[T] == key)
                    {
                        Values[T] = value;
                        return;
                    }
                }
            }
            string[] newKeys;
            object[] newValues;
            if (Keys != null & Values != null)
            {
                // Each new key copies both arrays into new arrays one element longer. For example,
                // three keys become arrays of length 4, and the new pair sits at index 3.
                newKeys = new string[Keys.Length + 1];
                newValues = new object[Values.Length + 1];
                Keys.CopyTo(newKeys, 0);
                Values.CopyTo(newValues, 0);
            }
            else
            {
                newKeys = new string[1];
                newValues = new object[1];
            }
            newKeys[newKeys.Length - 1] = key;
            newValues[newValues.Length - 1] = value;
            Keys = newKeys;
            Values = newValues;
        }
        public void ClearOptions()
        {
            // Both arrays go back to null. The next SetOption then starts again with arrays of
            // length 1.
            Keys = null;
            Values = null;
        }
    }
}
