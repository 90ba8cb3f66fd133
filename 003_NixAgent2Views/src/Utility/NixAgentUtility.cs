using System;
using System.IO;
using System.ServiceProcess;
using LoggerdotNET;
using Utility;
using Utility.Settings;

namespace NixAgent2.Utility
{
	/// <summary>
	/// The agent's work on the background service and its data
	/// </summary>
	public static class NixAgentUtility
	{
		#region Variable Declaration

		/// <summary>
		/// How long a start or stop of the service is waited for
		/// </summary>
		private static readonly TimeSpan ServiceTimeout = TimeSpan.FromSeconds(30);

		#endregion  // end of variable declaration

		#region Methods

		/// <summary>
		/// Store whether the service runs, then start or stop the Windows service NixService and
		/// wait for it; a failure is logged
		/// </summary>
		/// <param name="start">true to start the service, false to stop it</param>
		public static void StartNixService(bool start)
		{
			NixSettings settings = MainWindow.mainWindow.NixSettings;
			settings.EnableNix = start;
			SettingsHelper.Save(settings);

			try
			{
				using (ServiceController service = new ServiceController("NixService"))
				{
					ServiceControllerStatus wanted = start ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
					if (service.Status != wanted)
					{
						if (start)
						{
							service.Start();
						}
						else
						{
							service.Stop();
						}
						service.WaitForStatus(wanted, ServiceTimeout);
					}
				}
			}
			catch (Exception e)
			{
				Logger.LogException(e);
			}
		}

		/// <summary>
		/// Delete the files and folders in the agent's data folder
		/// </summary>
		public static void ClearAllData()
		{
			try
			{
				DirectoryInfo folder = new DirectoryInfo(UtilityClass.GetProgramDataFolder());
				foreach (FileInfo file in folder.GetFiles())
				{
					file.Delete();
				}
				foreach (DirectoryInfo directory in folder.GetDirectories())
				{
					directory.Delete(true);
				}
			}
			catch (Exception e)
			{
				Logger.LogException(e);
			}
		}

		#endregion  // end of methods
	}
}
