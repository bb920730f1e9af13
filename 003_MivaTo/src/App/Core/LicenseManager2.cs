/*
 * Holds license state as plain fields behind properties and Get/Set method pairs, and reads or
 * writes one string of license data through DataClient. The accessors do no checks and derive
 * nothing: each stores or returns its field as given, so every field keeps its default (false, 0,
 * null, DateTime.MinValue) until a caller sets it. ReadLicenseData and WriteLicenseData share one
 * lock and run the same load sequence to build a DataClient.LicenseFile. Read then returns its dwo
 * string, while Write replaces dwo and saves the whole file. Both catch every exception, so a
 * failed read yields an empty string and a failed write returns with no signal to the caller.
 */
using System;
using System.Collections;
using Licensing2;
using ImportSource = Cryptography.KeyLocation;
using LicenseRecord = App.Core.LicenseStatus;

namespace App.Core
{
	/// <summary>
	/// Instance state is not shared between instances, except through the DataClient storage and
	/// lock used by ReadLicenseData and WriteLicenseData. Callers must set the fields themselves
	/// before reading them, because no constructor or load method fills them from stored data.
	/// </summary>
	internal class LicenseManager2
	{
		/// <summary>
		/// Stays at DateTime.MinValue until ExpirationDate is assigned. Nothing in this class
		/// compares it with the clock, and SetIsExpired does not consult it, so the two can
		/// disagree unless callers keep them in step.
		/// </summary>
		private DateTime expirationDate;

		private bool isRegistered;

		private bool isOfflineAllowed;

		/// <summary>
		/// ExpirationDays and graceDays are independent ints with no range check, so negative
		/// values are stored as given, and neither is derived from expirationDate.
		/// </summary>
		private int expirationDays;

		private int graceDays;

		/// <summary>
		/// Nothing here increments executions or compares it with executionLimit. For example,
		/// executions 12 and executionLimit 10 are both stored and returned unchanged, and any
		/// enforcement is left to callers.
		/// </summary>
		private int executions;

		private int maxUsers;

		private int executionLimit;

		private bool isLoggingEnabled;

		private bool isServerReachable;

		private int runtime;

		private bool isCached;

		/// <summary>
		/// The value is stored raw, with no unit conversion and no link to timeOffset or runtime.
		/// </summary>
		private int globalTime;

		private int timeOffset;

		private int instances;

		private bool isEvaluation;

		private bool isNetworkLicense;

		private bool isHardwareBound;

		/// <summary>
		/// Null until HardwareID is set, and not tied to isHardwareBound, so a caller may set
		/// either one without the other.
		/// </summary>
		private string hardwareId;

		/// <summary>
		/// Null until SetCustomProperties runs. GetCustomProperties returns this same SortedList
		/// reference, so changes a caller makes to the returned list show up here too.
		/// </summary>
		private SortedList customProperties;

		/// <summary>
		/// LicenseRecord is the alias for App.Core.LicenseStatus. The active, cached and pending
		/// slots are independent: setting one never copies into or clears the other two.
		/// </summary>
		private LicenseRecord activeRecord;

		private LicenseRecord cachedRecord;

		private LicenseRecord pendingRecord;

		/// <summary>
		/// ImportSource is the alias for Cryptography.KeyLocation, so this field holds a
		/// KeyLocation value reached through GetStatus and SetStatus.
		/// </summary>
		private ImportSource status;

		private bool isBlocked;

		private string licenseServer;

		private bool floatingLicense;

		private string hostName;

		private bool isSubscription;

		private bool isLocked;

		private bool isExpired;

		private bool isUpgradable;

		private bool isPerpetual;

		private bool isRevoked;

		private bool isSynced;

		/// <summary>
		/// Backs GetIsFloating and SetIsFloating too, so both APIs read and write the same
		/// floatingLicense field.
		/// </summary>
		public bool FloatingLicense
		{
			get
			{
				return floatingLicense;
			}
			set
			{
				floatingLicense = value;
			}
		}

		public string LicenseServer
		{
			get
			{
				return licenseServer;
			}
			set
			{
				licenseServer = value;
			}
		}

		public DateTime ExpirationDate
		{
			get
			{
				return expirationDate;
			}
			set
			{
				expirationDate = value;
			}
		}

		public int ExpirationDays
		{
			get
			{
				return expirationDays;
			}
			set
			{
				expirationDays = value;
			}
		}

		public int Executions
		{
			get
			{
				return executions;
			}
			set
			{
				executions = value;
			}
		}

		public int Runtime
		{
			get
			{
				return runtime;
			}
			set
			{
				runtime = value;
			}
		}

		public int GlobalTime
		{
			get
			{
				return globalTime;
			}
			set
			{
				globalTime = value;
			}
		}

		public int Instances
		{
			get
			{
				return instances;
			}
			set
			{
				instances = value;
			}
		}

		public string HardwareID
		{
			get
			{
				return hardwareId;
			}
			set
			{
				hardwareId = value;
			}
		}

		/// <summary>
		/// NoInlining keeps every call to this accessor a real call that the JIT does not fold into
		/// the caller. The same attribute pair is on every Get/Set method below.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsFloating()
		{
			// Unlike the other Get methods, this reads through the FloatingLicense property rather
			// than the field, so a change to that property's getter changes this result too.
			return FloatingLicense;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsFloating(bool b)
		{
			// Writes through the FloatingLicense setter, which matches what GetIsFloating reads
			// back.
			FloatingLicense = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public string GetHostName()
		{
			return hostName;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetHostName(string b)
		{
			hostName = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public LicenseRecord GetActiveRecord()
		{
			return activeRecord;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetActiveRecord(LicenseRecord b)
		{
			// Stores the reference as given, null included, and leaves cachedRecord and
			// pendingRecord untouched.
			activeRecord = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public LicenseRecord GetCachedRecord()
		{
			return cachedRecord;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetCachedRecord(LicenseRecord b)
		{
			cachedRecord = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public LicenseRecord GetPendingRecord()
		{
			return pendingRecord;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetPendingRecord(LicenseRecord b)
		{
			pendingRecord = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public ImportSource GetStatus()
		{
			return status;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetStatus(ImportSource b)
		{
			// No check on the value; whatever KeyLocation is passed is returned by GetStatus.
			status = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsBlocked()
		{
			return isBlocked;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsBlocked(bool b)
		{
			// This flag is independent of isLocked, isRevoked and isExpired, and setting it
			// changes none of them.
			isBlocked = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsRegistered()
		{
			return isRegistered;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsRegistered(bool b)
		{
			isRegistered = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsOfflineAllowed()
		{
			return isOfflineAllowed;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsOfflineAllowed(bool b)
		{
			isOfflineAllowed = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public int GetGraceDays()
		{
			return graceDays;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetGraceDays(int b)
		{
			// Accepts any int, zero or negative included, with no link to expirationDays.
			graceDays = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public int GetExecutionLimit()
		{
			return executionLimit;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetExecutionLimit(int b)
		{
			// Only stored here. Executions is never compared with this limit in this class.
			executionLimit = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsLoggingEnabled()
		{
			return isLoggingEnabled;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsLoggingEnabled(bool b)
		{
			isLoggingEnabled = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsServerReachable()
		{
			return isServerReachable;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsServerReachable(bool b)
		{
			isServerReachable = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsCached()
		{
			return isCached;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsCached(bool b)
		{
			isCached = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public int GetTimeOffset()
		{
			return timeOffset;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetTimeOffset(int b)
		{
			// Stored as given. No arithmetic here applies the offset to globalTime or to any date.
			timeOffset = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsEvaluation()
		{
			return isEvaluation;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsEvaluation(bool b)
		{
			isEvaluation = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsNetworkLicense()
		{
			return isNetworkLicense;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsNetworkLicense(bool b)
		{
			isNetworkLicense = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public string ReadLicenseData()
		{
			// Starts null and is passed by ref to each loader, so each call may fill or replace it
			// and sees whatever the earlier calls left.
			DataClient.LicenseFile licenseFile = null;
			try
			{
				// Locks the same DataClient.dpl object as WriteLicenseData, so a read cannot
				// interleave with the load-modify-save sequence of a write that also takes this
				// lock.
				lock (DataClient.dpl)
				{
					// Runs before any loading, in the same order WriteLicenseData uses, so reads
					// and writes see the same state.
					DataClient.CreateLicenseKey(true);
					DataClient.LoadSettingsFromRegistry(ref licenseFile, null, true);
					DataClient.ReadAssemblyDirectorySettings(ref licenseFile, GetType(), null);
					DataClient.LoadFileSettings(ref licenseFile, null, true);
					// Reached when none of the three loaders produced a file. A fresh LicenseFile
					// is used so the dwo read below does not dereference null.
					if (licenseFile == null)
					{
						licenseFile = new DataClient.LicenseFile();
					}
					// Returning inside the lock is allowed: the lock is released when the method
					// leaves the block, whether by return or by exception.
					return licenseFile.dwo;
				}
			}
			catch
			{
			}
			// Only reached when an exception was caught. For example, if LoadFileSettings throws,
			// the caller gets "" instead of an exception, which looks the same as stored data that
			// is empty.
			return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void WriteLicenseData(string data)
		{
			// As in ReadLicenseData, this starts null and is threaded by ref through the loaders
			// so the save below works on the loaded file.
			DataClient.LicenseFile licenseFile = null;
			try
			{
				// Shares the DataClient.dpl lock with ReadLicenseData, so the load, the change to
				// dwo and the save happen as one step for callers that also take this lock.
				lock (DataClient.dpl)
				{
					// This load sequence matches ReadLicenseData step for step, so the file saved
					// here is built the same way as the one a read returns.
					DataClient.CreateLicenseKey(true);
					DataClient.LoadSettingsFromRegistry(ref licenseFile, null, true);
					DataClient.ReadAssemblyDirectorySettings(ref licenseFile, GetType(), null);
					DataClient.LoadFileSettings(ref licenseFile, null, true);
					// If nothing was loaded, a new LicenseFile is saved, holding only what its
					// constructor sets plus the dwo assigned below.
					if (licenseFile == null)
					{
						licenseFile = new DataClient.LicenseFile();
					}
					// Only dwo is replaced. Every other value the loaders put into licenseFile is
					// passed to SaveSettings as it was.
					licenseFile.dwo = data;
					// Any exception here or earlier is swallowed by the empty catch, so the caller
					// cannot tell whether the data was stored. For example,
					// WriteLicenseData("abc") followed by ReadLicenseData may return an earlier
					// value if the save threw.
					DataClient.SaveSettings(ref licenseFile, GetType(), true, null);
				}
			}
			catch
			{
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsHardwareBound()
		{
			return isHardwareBound;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsHardwareBound(bool b)
		{
			isHardwareBound = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public SortedList GetCustomProperties()
		{
			// Returns the live list, not a copy, and returns null if SetCustomProperties was never
			// called.
			return customProperties;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetCustomProperties(SortedList b)
		{
			customProperties = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsSubscription()
		{
			return isSubscription;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsSubscription(bool b)
		{
			isSubscription = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsLocked()
		{
			return isLocked;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsLocked(bool b)
		{
			isLocked = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsExpired()
		{
			return isExpired;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsExpired(bool b)
		{
			// Sets the flag directly. ExpirationDate is not checked, so the flag and the date can
			// disagree.
			isExpired = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsUpgradable()
		{
			return isUpgradable;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsUpgradable(bool b)
		{
			isUpgradable = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsPerpetual()
		{
			return isPerpetual;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsPerpetual(bool b)
		{
			isPerpetual = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsRevoked()
		{
			return isRevoked;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsRevoked(bool b)
		{
			// Stored independently of isBlocked and isLocked; revoking here changes no other
			// field.
			isRevoked = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetIsSynced()
		{
			return isSynced;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetIsSynced(bool b)
		{
			isSynced = b;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public int GetMaxUsers()
		{
			return maxUsers;
		}

		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetMaxUsers(int b)
		{
			// No range check, so zero or negative counts are kept as given, and nothing here
			// compares this value with instances.
			maxUsers = b;
		}

		/// <summary>
		/// Static and constant. Thanks to NoInlining, each call site keeps a real call instead of a
		/// folded true.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool AlwaysTrue()
		{
			return true;
		}

		/// <summary>
		/// Static and constant like AlwaysTrue, and NoInlining keeps the call from being folded to
		/// false at its call sites.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
                                                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool AlwaysFalse()
		{
			return false;
		}
	}
}
