/*
 * Holds one cipher suite entry as an ID, a name and a boolean Check_Status flag; it is
 * Serializable, with an empty constructor and one that sets all three properties.
 */
using System;

namespace VelveNix.SecurityProtocolManager.SCP81SupportedClasses
{
    [Serializable]
    public class CipherSuite
    {
        #region Constructor
        public CipherSuite() { }
        public CipherSuite(string id, string name, bool status)
        {
            CipherSuite_ID = id;
            CipherSuite_Name = name;
            Check_Status = status;
        }
        #endregion
        #region Properties
        public string CipherSuite_ID { get; set; }
        public string CipherSuite_Name { get; set; }
        public bool Check_Status { get; set; }
        #endregion
    }
}
