using SQLiteUtility;
using Utility;
using LoggerdotNET;
using System;
using System.Data.SQLite;

namespace NixService.Database
{
    public class DBManager
    {
        public static void CreateDB()
        {
            try
            {
                DBUtility.CreateDB();

                // SQLite returns a user_version of 0 until one is set, so 0 marks a database that
                // has not been versioned.
                int currentDBVersion = (int)DBUtility.ExecuteQuery("PRAGMA USER_VERSION", null, null, GetDBVersion);

                DBUtility.ExecuteQueryForUpdate("CREATE TABLE IF NOT EXISTS mails(id INTEGER PRIMARY KEY AUTOINCREMENT , subject TEXT, message TEXT, time TEXT,unread SMALLINT NOT NULL DEFAULT 1)", null, null);

                // The ALTER runs only when this call returns false and the stored version is 0.
                if (!DBUtility.ExecuteQueryForUpdate("CREATE TABLE IF NOT EXISTS Jobs(_id INTEGER PRIMARY KEY AUTOINCREMENT, jobName TEXT ,jobType TEXT, jobXml BLOB , jobStatus TEXT, jobID TEXT, jobMdm SMALLINT NOT NULL DEFAULT 1)", null, null) && currentDBVersion == 0)
                {
                    DBUtility.ExecuteQueryForUpdate("ALTER TABLE Jobs ADD COLUMN jobID TEXT; \r\n                                                                    ALTER TABLE Jobs ADD COLUMN jobMdm SMALLINT NOT NULL DEFAULT 1", null, null);
                }

                DBUtility.ExecuteQueryForUpdate("CREATE TABLE IF NOT EXISTS remoteupload(id INTEGER PRIMARY KEY AUTOINCREMENT, fullpath TEXT NOT NULL UNIQUE, size INTEGER NOT NULL, pclmt INTEGER NOT NULL, devlmt INTEGER NOT NULL)", null, null);
                DBUtility.ExecuteQueryForUpdate("CREATE TABLE IF NOT EXISTS InterfaceType(RowId_InterfaceType INTEGER NOT NULL PRIMARY KEY,Type_InterfaceType VARCHAR(20))", null, null);
                DBUtility.ExecuteQueryForUpdate("CREATE TABLE IF NOT EXISTS NetworkInterface(RowId_NetworkInterface INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,Type_NetworkInterface INTEGER NOT NULL, Description_NetworkInterface VARCHAR(40),PhysicalAddress_NetworkInterface VARCHAR(40) UNIQUE,FOREIGN KEY (Type_NetworkInterface) REFERENCES InterfaceType(RowId_InterfaceType))", null, null);
                DBUtility.ExecuteQueryForUpdate("CREATE TABLE IF NOT EXISTS TotalDataUsage (RowId_TotalDataUsage INTEGER PRIMARY KEY AUTOINCREMENT, InterfaceId_TotalDataUsage INTEGER, Sent_TotalDataUsage INTEGER, Received_TotalDataUsage INTEGER, FOREIGN KEY(InterfaceId_TotalDataUsage) REFERENCES NetworkInterface(RowId_NetworkInterface))", null, null);
                DBUtility.ExecuteQueryForUpdate("CREATE TABLE IF NOT EXISTS DeviceDataUsage (RowId_DeviceDataUsage INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, StartTime_DeviceDataUsage datetime , EndTime_DeviceDataUsage datetime , InterfaceId_DeviceDataUsage INTEGER NOT NULL, Sent_DeviceDataUsage INTEGER, Received_DeviceDataUsage INTEGER, Sync_DeviceDataUsage INTEGER, FOREIGN KEY (InterfaceId_DeviceDataUsage) REFERENCES NetworkInterface(RowId_NetworkInterface))", null, null);
                DBUtility.ExecuteQueryForUpdate("CREATE TABLE IF NOT EXISTS Certificate(SerialNumber varchar primary key, StoreLocation varchar(50) NOT NULL , IsScepCertificate varchar(10) NOT NULL, GUID varchar NOT NULL)", null, null);
                // Runs after every table exists, so the version read on the next start follows a
                // complete schema.
                DBUtility.ExecuteQueryForUpdate(ApplicationConstants.Set_DB_Version, null, null);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Reads the first column of the first row. It returns 0 for a null reader, an empty result
        /// or a value that cannot be converted, and always closes the reader.
        /// </summary>
        private static object GetDBVersion(SQLiteDataReader reader)
        {
            int dbVersion = 0;
            if (reader != null)
            {
                try
                {
                    if (reader.HasRows && reader.Read())
                        dbVersion = Convert.ToInt32(reader.GetValue(0).ToString());
                }
                catch (Exception)
                {
                }
                finally
                {
                    reader.Close();
                }
            }
            return dbVersion;
        }
    }
}
