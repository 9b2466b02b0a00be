/*
 * Builds a snapshot of the calling assembly, the machine and the current process, and turns it
 * into XML. AvailabilityUtil fills one AppAvailability tree from Reflection, Environment and
 * Process calls. GetAppAvailabilityXML then hands that tree to XmlSerializerUtil.GetXml, so the
 * public fields of the four data classes and their XML attributes set the shape of the output.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Xml.Serialization;
using Rhythm.Framework.Serialization;

namespace Rhythm.Framework.Instrumentation.Health
{
	/// <summary>
	/// Root of the XML document; each member is a public field, so XmlSerializer writes it as a
	/// child element and leaves out a field that is null.
	/// </summary>
	[XmlTypeAttribute(Namespace="http://tempuri.org/AppAvailability.xsd")]
	[XmlRootAttribute(Namespace="http://tempuri.org/AppAvailability.xsd", IsNullable=false)]
	public class AppAvailability
	{
		public AppAvailabilityGeneral	General	;
		public AppAvailabilityAssemblyInfo AssemblyInfo;
		public AppAvailabilityProcessInfo ProcessInfo;
	}

	[XmlTypeAttribute(Namespace="http://tempuri.org/AppAvailability.xsd")]
	public class AppAvailabilityGeneral
	{
		public string MachineName;
		public System.DateTime AvailabilityCheckTime;
	}

	[XmlTypeAttribute(Namespace="http://tempuri.org/AppAvailability.xsd")]
	public class AppAvailabilityProcessInfo
	{
		public string ProcessID;
		public string ProcessName;
		public string TotalProcessorTime;
	}

	[XmlTypeAttribute(Namespace="http://tempuri.org/AppAvailability.xsd")]
	public class AppAvailabilityAssemblyInfo
	{
		public string FullName;
		public string Name;
		public string Version;
		public bool InstalledInGAC;
		public string LoadedCLRVersion;
		public string Location;
	}

	/// <summary>
	/// Summary description for AvailabilityUtil.
	/// </summary>
	public class AvailabilityUtil
	{
		public AvailabilityUtil()
		{
		}

		#region Methods

		/// <summary>
		/// Returns the XML text of GetAppAvailabilityInfo for the given assembly; a null assembly
		/// fails on its first property read.
		/// </summary>
		public static string GetAppAvailabilityXML(Assembly objCallingAssembly)
		{
			AppAvailability res = GetAppAvailabilityInfo(objCallingAssembly);
			return XmlSerializerUtil.GetXml(res);
		}

		public static AppAvailability GetAppAvailabilityInfo(Assembly objCallingAssembly)
		{
			AppAvailability res = new AppAvailability();
			AppAvailabilityAssemblyInfo avassemInfo = new AppAvailabilityAssemblyInfo();
			avassemInfo.FullName = objCallingAssembly.FullName;
			avassemInfo.InstalledInGAC = objCallingAssembly.GlobalAssemblyCache;
			avassemInfo.LoadedCLRVersion = objCallingAssembly.ImageRuntimeVersion;
			avassemInfo.Version = objCallingAssembly.GetName().Version.ToString();
			avassemInfo.Name = objCallingAssembly.GetName().Name;
			avassemInfo.Location = objCallingAssembly.Location;
			res.AssemblyInfo = avassemInfo;

			AppAvailabilityGeneral avgenInfo = new AppAvailabilityGeneral();
			// Stored as UTC, so the value does not depend on the server's local time zone.
			avgenInfo.AvailabilityCheckTime = System.DateTime.Now.ToUniversalTime();
			avgenInfo.MachineName = System.Environment.MachineName;
			res.General = avgenInfo;

			AppAvailabilityProcessInfo avprocInfo = new AppAvailabilityProcessInfo();
			Process currentProc = Process.GetCurrentProcess();

			avprocInfo.ProcessID = currentProc.Id.ToString();
			avprocInfo.ProcessName = currentProc.ProcessName;
			// TimeSpan text, for example 1.5 seconds of CPU time gives 00:00:01.5000000.
			avprocInfo.TotalProcessorTime = currentProc.TotalProcessorTime.ToString() ;

			res.ProcessInfo = avprocInfo;

			return res;
		}
		#endregion
	}
}
