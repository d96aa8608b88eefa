using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ThirdRailsCore.Helpers
{
    /// <summary>
    /// Reads objects that were stored with binary serialization, such as a saved timetable.
    /// </summary>
    public static class PersistentHelper
    {
        /// <summary>
        /// Returns the stored object, or null with the reason in error when the file can't be read.
        /// </summary>
        public static object OpenObject(string fileName, ref string error)
        {
            try
            {
                using (FileStream stream = File.OpenRead(fileName))
                {
                    return new BinaryFormatter().Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
        }
    }
}
