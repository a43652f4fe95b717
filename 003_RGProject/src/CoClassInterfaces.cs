using System.Runtime.InteropServices;

namespace RGProject
{
	/// <summary>
	/// Coclass interfaces: each names the type library's creatable class, so that new X() creates XClass.
	/// </summary>
	[ComImport, Guid("aea6a3f9-db32-4eb8-ac70-8b283cf4594e"), CoClass(typeof(clsApplicationClass))]
	public interface clsApplication : _clsApplication, __clsApplication_Event
	{
	}

	/// <summary>
	/// As with each coclass interface here, the Guid must be an IID the COM object answers to.
	/// Casting the created object to this interface queries for that IID, and an IID the object
	/// does not answer to fails with InvalidCastException.
	/// </summary>
	[ComImport, Guid("b93a4c9e-71d0-4e84-866f-d7a3dab82381"), CoClass(typeof(clsAutomationClass))]
	public interface clsAutomation : _clsAutomation
	{
	}

	[ComImport, Guid("6DF72EE8-E9DD-482B-A8EF-200D366A64FC"), CoClass(typeof(clsCycleSelectionRegionClass))]
	public interface clsCycleSelectionRegion : _clsCycleSelectionRegion
	{
	}

	[ComImport, Guid("8F143448-688D-43B8-80C1-935292506C37"), CoClass(typeof(clsIntervalHalverClass))]
	public interface clsIntervalHalver : _clsIntervalHalver
	{
	}

	[ComImport, Guid("1EA7740B-C696-4BE5-B125-571A44889401"), CoClass(typeof(clsDataTableHeadingsClass))]
	public interface clsDataTableHeadings : _clsDataTableHeadings
	{
	}

	[ComImport, Guid("317c161d-7ba7-4262-805c-cf32c18c7de5"), CoClass(typeof(clsFilenameProviderClass))]
	public interface clsFilenameProvider : _clsFilenameProvider
	{
	}

	[ComImport, Guid("ba934ca0-20b3-410a-b7c8-e59fafac822e"), CoClass(typeof(clsIRepResourceProviderClass))]
	public interface clsIRepResourceProvider : _clsIRepResourceProvider
	{
	}

	[ComImport, Guid("77a7ef71-8845-42a2-83b3-7145ee775740"), CoClass(typeof(clsIResponderClass))]
	public interface clsIResponder : _clsIResponder
	{
	}

	[ComImport, Guid("6541577d-f56e-497c-8f0a-fa39e3535651"), CoClass(typeof(clsLoaderClass))]
	public interface clsLoader : _clsLoader
	{
	}

	[ComImport, Guid("1007AEF1-4CC1-4509-A322-F55094A31DA6"), CoClass(typeof(clsOpticsConfigurationClass))]
	public interface clsOpticsConfiguration : _clsOpticsConfiguration
	{
	}

	[ComImport, Guid("72b134d6-f156-495a-abda-648f9aafcd1c"), CoClass(typeof(clsRegressionTestClass))]
	public interface clsRegressionTest : _clsRegressionTest
	{
	}

	[ComImport, Guid("2063b52a-2cb6-4faa-a63d-5fb5ffe08daf"), CoClass(typeof(clsSplineFilterClass))]
	public interface clsSplineFilter : _clsSplineFilter
	{
	}

	[ComImport, Guid("d920ec0e-afd8-4af5-affc-94b82a589166"), CoClass(typeof(clsTempCalPointsClass))]
	public interface clsTempCalPoints : _clsTempCalPoints
	{
	}

	/// <summary>
	/// ComEventInterface maps the .NET event below onto the COM source interface __clsApplication.
	/// Adding a handler goes through __clsApplication_EventProvider, which connects to the object's
	/// connection point. FHidden keeps the interface out of type-library browsers.
	/// </summary>
	[ComEventInterface(typeof(__clsApplication), typeof(__clsApplication_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface __clsApplication_Event
	{
		/// <summary>
		/// The handler delegate type must match the source interface's method, or the provider
		/// cannot forward the call.
		/// </summary>
		event __clsApplication_ExperimentChangedEventHandler ExperimentChanged;
	}
}
