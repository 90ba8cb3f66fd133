/*
 * Keeps a persistent job queue in the SQLite Jobs table and drains it on one background thread.
 * AddJob writes a row, reusing the existing row id for device-info jobs, and then signals
 * jobEvent. The worker posts the jobXml of each SCHEDULED row over HTTP and marks it DISPATCHED.
 * When no SCHEDULED rows remain, it deletes the DISPATCHED rows and blocks on jobEvent until
 * AddJob or Stop sets it. Start must run before jobs are processed, and Stop ends the loop by
 * setting the flag and waking the thread.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using LoggerdotNET;
using SQLiteUtility;
using Utility.Model;
using Utility.Enums;
using Newtonsoft.Json;
using System.Data.SQLite;

namespace NixService.Job
{
    public class JobManager
    {
        /// <summary>
        /// Manual-reset event that wakes the idle worker; it stays signaled until the worker calls
        /// Reset after WaitOne.
        /// </summary>
        private static ManualResetEvent jobEvent = new ManualResetEvent(false);
        static Thread workerThread;
        static bool bStopJobWorkerThread;

        public static void Start()
        {
            // The flag is cleared before the thread starts, so calling Start again after Stop
            // starts a worker that keeps running; as a background thread, it does not keep the
            // process alive.
            workerThread = new Thread(WorkerThreadProc);
            workerThread.IsBackground = true;
            bStopJobWorkerThread = false;
            workerThread.Start();
        }

        public static void AddJob(JobInfo job)
        {
            try
            {
                String sqlCommand = String.Empty;
                String[] args = null;
                String[] val = null;
                // A device-info job reuses the id of the existing device-info row, so the table
                // holds at most one such row. For example, if row 7 exists, the REPLACE overwrites
                // row 7 instead of adding row 8.
                if (job.jobType == JobType.DEVICE_INFO)
                {
                    String deviceInfoJobId = GetLastDeviceInfoJob();
                    if (deviceInfoJobId == "-1")
                    {
                        // Insert device info job into a database.
                        sqlCommand = "INSERT INTO Jobs(_id,jobName,jobType,jobXml,jobStatus) VALUES(NULL, @jobName, @jobType, @jobXml, @jobStatus)";
                        args = new String[] { "@jobName", "@jobType", "@jobXml", "@jobStatus" };
                        val = new String[] { job.jobName.ToString(), job.jobType.ToString(), job.jobXml, job.jobStatus.ToString() };
                    }
                    else
                    {
                        // replace device into a database.
                        sqlCommand = "REPLACE INTO Jobs(_id,jobName,jobType,jobXml,jobStatus) VALUES (@lastDeviceInfoId, @jobName , @jobType, @jobXml, @jobStatus)";
                        args = new String[] { "@lastDeviceInfoId", "@jobName", "@jobType", "@jobXml", "@jobStatus" };
                        val = new String[] { deviceInfoJobId, job.jobName.ToString(), job.jobType.ToString(), job.jobXml, job.jobStatus.ToString() };
                    }
                }
                else
                {
                    // Insert into a database.
                     sqlCommand = "INSERT INTO Jobs(_id,jobName,jobType,jobXml,jobStatus) VALUES(NULL, @jobName, @jobType, @jobXml, @jobStatus)";
                   args = new String[] { "@jobName", "@jobType", "@jobXml", "@jobStatus" };
                    val = new String[] { job.jobName.ToString(), job.jobType.ToString(), job.jobXml, job.jobStatus.ToString() };

                }

                // A job with empty or whitespace jobXml is not stored, but the event is still set
                // below, so the worker wakes and re-checks the count.
                if (!(sqlCommand == null || args == null || val == null || job == null || String.IsNullOrWhiteSpace(job.jobXml)))
                {
                    DBUtility.ExecuteQueryForUpdate(sqlCommand, args, val);
                }
                jobEvent.Set();

            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

       

        public static void Stop()
        {
            // Setting the event after the flag wakes a worker that is blocked in WaitOne, so it
            // re-tests the loop condition and exits. A worker busy posting exits only after it
            // finishes its current pass.
            bStopJobWorkerThread = true;
            jobEvent.Set();
        }

        /// <summary>
        /// Synchronized on a static method locks the JobManager type, so this method and Dequeue
        /// never run at the same time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static void UpdateJobStatus(string jobId)
        {
            try
            {
                DBUtility.ExecuteQueryForUpdate("UPDATE Jobs SET jobStatus = @jobStatus where _id = @jobId", new String[] { "@jobStatus", "@jobId" }, new String[] { JobStatus.DISPATCHED.ToString(), jobId });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private static int JobQueueCount
        {
            get
            {
                try
                {
                    Object result = DBUtility.ExecuteQuery("SELECT COUNT(*) from Jobs where jobStatus = @jobStatus", new String[] { "@jobStatus" }, new String[] { JobStatus.SCHEDULED.ToString() }, new DBUtility.DBResult(JobQueueCountResult));
                    // Unboxing works because JobQueueCountResult always returns a boxed int; any
                    // failure is logged and reported as an empty queue.
                    return (int)result;

                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    return 0;
                }

            }
        }


        private static Object JobQueueCountResult(SQLiteDataReader reader)
        {
            int count = 0;
            if(reader != null)
            {
                try{
                    // With no rows, the count stays 0, and the reader is closed in every case.
                    if(reader.HasRows && reader.Read())
                    {
                        count = reader.GetInt32(0);
                    }
                }catch(Exception ex)
                {
                    Logger.LogException(ex);
                }finally
                {
                    reader.Close();
                }
            }

            return count;
        }


        [MethodImpl(MethodImplOptions.Synchronized)]
        private static JobInfo Dequeue()
        {
            JobInfo job = null;
            // Dequeue only reads the first SCHEDULED row and does not change its status; the row
            // stays queued until UpdateJobStatus marks it DISPATCHED.
            if (JobQueueCount > 0)
            {
                try
                {
                    job = DBUtility.ExecuteQuery("SELECT _id,jobName,jobType,jobXml,jobStatus from Jobs where jobStatus = @jobStatus LIMIT 1", new String[] { "@jobStatus" }, new String[] { JobStatus.SCHEDULED.ToString() }, new DBUtility.DBResult(JobDetailsResult)) as JobInfo;

                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }

                return job;

            }
            return job;

        }

        private static Object JobDetailsResult(SQLiteDataReader reader)
        {
            JobInfo job = new JobInfo();
            // jobXml stays null when no row is read or when parsing fails partway, and the worker
            // treats null as "nothing to post".
            job.jobXml = null;
            if (reader != null)
            {
                try
                {
                    if (reader.HasRows && reader.Read())
                    {
                        job.jobId = reader.GetValue(0).ToString();
                        job.jobName = (JobName)Enum.Parse(typeof(JobName),reader.GetString(1));
                        job.jobType = (JobType)Enum.Parse(typeof(JobType), reader.GetString(2));
                        // The jobXml column is read as raw bytes and decoded as UTF-8; if the
                        // value is not a byte array, the cast throws, the exception is logged, and
                        // jobXml remains null.
                        job.jobXml = Encoding.UTF8.GetString((byte[])reader.GetValue(3));
                        job.jobStatus = (JobStatus)Enum.Parse(typeof(JobStatus), reader.GetString(4));

                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }finally
                {
                    reader.Close();
                }
            }

            return job;
        }


        private static void WorkerThreadProc()
        {

            while (!bStopJobWorkerThread)
            {
                // The count is read again on every pass, so jobs added while a post is running are
                // picked up without waiting on the event.
                if (JobQueueCount > 0)
                {
                    try
                    {
                        var job = Dequeue();

                        // A job whose post fails keeps the SCHEDULED status, so the next pass
                        // dequeues the same row and tries it again.
                        if (job.jobXml != null && NixService.Connection.ConnectionManager.HttpPost(job.jobXml))
                        {
                            UpdateJobStatus(job.jobId);
                        }

                        // The notification is shown whether or not the post succeeded.
                        if (job.jobName == JobName.DEVICE_INFO)
                        {
                            Job.ShowNotification(NotificationType.DEVICEINFO);
                        }

                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }


                }
                else
                {
                    // DISPATCHED rows are removed only when the queue is empty, just before the
                    // thread sleeps.
                    ClearDispatchedJobs();

                    jobEvent.WaitOne();
                    // Without this Reset, the manual-reset event would stay signaled and every
                    // later WaitOne would return at once.
                    jobEvent.Reset();
            }
        }
        }


        private static void ClearDispatchedJobs()
        {
            try
            {
                DBUtility.ExecuteQueryForUpdate("DELETE from Jobs where jobStatus = @jobStatus",
                    new string[] { "@jobStatus" },
                    new String[] { JobStatus.DISPATCHED.ToString() });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Returns the _id of a device-info row in any status, or "-1" when none exists. It also
        /// sets jobEvent, which wakes the worker.
        /// </summary>
        private static string GetLastDeviceInfoJob()
        {
            string deviceInfo = "-1";
            try
            {
                deviceInfo = (DBUtility.ExecuteQuery("SELECT _id from Jobs where jobType = @jobType LIMIT 1", new String[] { "@jobType" }, new String[] { JobType.DEVICE_INFO.ToString() }, new DBUtility.DBResult(DeviceInfoJobResult)) as String);
                jobEvent.Set();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return deviceInfo;
        }

        private static Object DeviceInfoJobResult(SQLiteDataReader reader)
        {
            string deviceInfo = "-1";
            if (reader != null)
            {
                try
                {
                    if (reader.HasRows && reader.Read())
                    {
                        // The id is returned as text so that AddJob can pass it directly as the
                        // @lastDeviceInfoId parameter.
                        deviceInfo = reader.GetValue(0).ToString();
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
                finally
                {
                    reader.Close();
                }
            }

            return deviceInfo;
        }

    }
}
