#define TRACE

using System;
using System.IO;
using System.Resources;
using System.Globalization;
using System.Text;
using System.Reflection;
using System.Collections;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Drawing.Design;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Data.AdoDotNet;

using JalroNia.VisualStudio.DataTools.SQLServer;
using JalroNia.VisualStudio.DataTools.DB2;
using JalroNia.VisualStudio.DataTools.Oracle;
using JalroNia.VisualStudio.DataTools.Sybase;

namespace JalroNia.VisualStudio.DataTools.Common
{
	/// <summary>
	/// This is the class that implements the package exposed by this assembly.
	/// </summary>
	/// <remarks>
	/// The minimum requirement for a class to be considered a valid package for Visual Studio
	/// is to implement the IVsPackage interface and register itself with the shell.
	/// This package uses the helper classes defined inside the Managed Package Framework (MPF) 
	/// to do it: it derives from the Package class that provides the implementation for 
	/// the IVsPackage interface and uses the registration attributes defined 
	/// in the framework to register itself and its components with the shell. 
	/// </remarks>
	// This attribute is used to register the information needed to show this package 
	// in the Help/About dialog of Visual Studio.
	[InstalledProductRegistration(true, null, null, null)]
	// In order to be loaded inside Visual Studio in a machine that has not the VS SDK 
	// installed, package needs to be registered as Load key (effectively named "Provide a Load Key").
	[ProvideLoadKey("Standard", "3.5", "Connect for ADO.NET", "Progress TalraRa", 106)]
	// This attribute is needed to let the shell know that this package exposes some menus.
	[ProvideMenuResource(1000, 2)]
	[ProvideToolboxItems(5)]
    [ProvideService(typeof(SQLServerDataProviderObjectFactory), ServiceName = "Progress TalraRa SQLServer Provider Object Factory")]
    [ProvideService(typeof(DB2DataProviderObjectFactory), ServiceName = "Progress TalraRa DB2 Provider Object Factory")]
    [ProvideService(typeof(OracleDataProviderObjectFactory), ServiceName = "Progress TalraRa Oracle Provider Object Factory")]
    [ProvideService(typeof(SybaseDataProviderObjectFactory), ServiceName = "Progress TalraRa Sybase Provider Object Factory")]
    [Guid("53DB11ED-470E-4685-BBA2-9E82D59C1D45")]
    [DefaultRegistryRoot("SOFTWARE\\Microsoft\\VisualStudio\\8.0"),
    PackageRegistration(UseManagedResourcesOnly = true),]
	internal sealed class DataPackage : Microsoft.VisualStudio.Shell.Package, IVsInstalledProduct
	{
        const string footprint = "$Revision:   1.0  $";

        /// <summary>
		/// Default constructor of the package.
		/// Inside this method you can place any initialization code that does not require 
		/// any Visual Studio service because at this point the package object is created but 
		/// not sited yet inside Visual Studio environment. The place to do all the other 
		/// initialization is the Initialize method.
		/// </summary>
		public DataPackage()
		{
            Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
            // The toolbox events are hooked in the constructor, before siting, so they are in
            // place whenever the shell raises them.
            this.ToolboxInitialized += new EventHandler(PackageToolbox_ToolboxInitialized);
            this.ToolboxUpgraded += new EventHandler(PackageToolbox_ToolboxUpgraded);
        }

		/////////////////////////////////////////////////////////////////////////////
		// Overriden Package Implementation
		#region Package Members

        /// <summary>
		/// Initialization of the package; this method is called right after the package is sited, so this is the place
		/// where you can put all the initialization code that rely on services provided by VisualStudio.
		/// </summary>
		protected override void Initialize()
		{
            Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));

            // Add our service instance (factory method) is a service provider
            ((IServiceContainer)this).AddService(typeof(SQLServerDataProviderObjectFactory),
                new ServiceCreatorCallback(CreateService), true);
            ((IServiceContainer)this).AddService(typeof(DB2DataProviderObjectFactory), new ServiceCreatorCallback(CreateService), true);
            ((IServiceContainer)this).AddService(typeof(OracleDataProviderObjectFactory), new ServiceCreatorCallback(CreateService), true);
            ((IServiceContainer)this).AddService(typeof(SybaseDataProviderObjectFactory), new ServiceCreatorCallback(CreateService), true);
            
			// The four factory services are registered before base.Initialize so they already
			// exist when the base Package finishes siting; promote=true also publishes them to the
			// shell, where the ProvideService attributes point to this package.
			base.Initialize();

            // this package is highly dependent on the base class Microsoft.VisualStudio.Data.BasePackage
            // which doesn't have the tools we need (only the data services stuff).  We need to add some menu
            // items that open the performance tuning wizard and the TalraRa developer center web page.  Most of
            // the code below is so it will go into the Data (Explorer connections) menu when it is shown
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            // Without the menu command service the two Data menu commands are simply not added;
            // the data services above are still registered.
            if (null != mcs)
            {
                // Create the command for the menu item.
                CommandID menuCommandID = new CommandID(CommonDataViewCommands.guidVSPackageBasedProviderCmdSet, 
                    288);
                MenuCommand menuItem = new MenuCommand(new EventHandler(MenuItemCallback), menuCommandID);
                mcs.AddCommand(menuItem);

                // Create the command for the menu item.
                menuCommandID = new CommandID(CommonDataViewCommands.guidVSPackageBasedProviderCmdSet,
                    289);
                menuItem = new MenuCommand(new EventHandler(OpenTalraRaDeveloperCenterWebPage), menuCommandID);
                mcs.AddCommand(menuItem);
            }
		}
        #endregion

        /// <summary>
        /// Single creator for all four provider factories, called lazily on the first request for
        /// each type. Any other type gets null, so a new factory needs a ProvideService attribute,
        /// an AddService call and a branch here.
        /// </summary>
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "DataPackage::CreateService({0})",
                                                serviceType.FullName));
            if (serviceType == typeof(SQLServerDataProviderObjectFactory))
            {
                return new SQLServerDataProviderObjectFactory();
            }
            else if (serviceType == typeof(DB2DataProviderObjectFactory))
            {
                return new DB2DataProviderObjectFactory();
            }
            else if (serviceType == typeof(OracleDataProviderObjectFactory))
            {
                return new OracleDataProviderObjectFactory();
            }
            else if (serviceType == typeof(SybaseDataProviderObjectFactory))
            {
                return new SybaseDataProviderObjectFactory();
            }
            return null;
        }

        #region "Data (Explorer connection) menu items for opening various pages..."

        /// <summary>
        /// This function is the callback used to execute the command when the menu item is clicked.
        /// See the Initialize method to see how the menu item is associated to this function using
        /// the OleMenuCommandService service and the MenuCommand class.
        /// </summary>
        void MenuItemCallback(object sender, EventArgs e)
        {
            // The wizard is opened with no arguments and shown modally, so this call blocks until
            // it closes.
            Wizards.PerformanceTuningWizard performanceTuningWizard = new Wizards.PerformanceTuningWizard(null, null);
            performanceTuningWizard.ShowDialog();
        }

        /// <summary>
        /// this package is highly dependent on the base class Microsoft.VisualStudio.Data.BasePackage
        /// which doesn't have the tools we need (only the data services stuff).  We need to add a menu
        /// item that opens up the TalraRa developer center web page.  This will go into the Data 
        /// (Explorer connections) menu when it is shown
        /// </summary>
        void OpenTalraRaDeveloperCenterWebPage(object sender, EventArgs e)
        {
            // Opens the page in whatever program the system associates with http links.
            System.Diagnostics.Process.Start("http://www.talrara.example/developer/net/index.asp");
        }
        #endregion

        #region "Used to install and remove the ADOBasedTool to and from the toolbox if the Trigger keys change"

        /// <summary>
        /// Runs when the toolbox must be refreshed. Each provider's items are removed before being
        /// added again so the tab does not end up with duplicates; the remove-then-install order
        /// per provider matters.
        /// </summary>
        void PackageToolbox_ToolboxUpgraded(object sender, EventArgs e)
        {
            RemoveToolboxItems("JalroNia.DB2");
            InstallToolboxItems("JalroNia.DB2", "Connect for ADO.NET DB2 Provider");

            RemoveToolboxItems("JalroNia.Oracle");
            InstallToolboxItems("JalroNia.Oracle", "Connect for ADO.NET Oracle Provider");

            RemoveToolboxItems("JalroNia.SQLServer");
            InstallToolboxItems("JalroNia.SQLServer", "Connect for ADO.NET SQL Provider");

            RemoveToolboxItems("JalroNia.Sybase");
            InstallToolboxItems("JalroNia.Sybase", "Connect for ADO.NET Sybase Provider");
        }

        /// <summary>
        /// First-time population of the toolbox, so items are only added. Each provider gets its
        /// own tab, named by the second argument.
        /// </summary>
        void PackageToolbox_ToolboxInitialized(object sender, EventArgs e)
        {
            InstallToolboxItems("JalroNia.DB2", "Connect for ADO.NET DB2 Provider");
            InstallToolboxItems("JalroNia.Oracle", "Connect for ADO.NET Oracle Provider");
            InstallToolboxItems("JalroNia.SQLServer", "Connect for ADO.NET SQL Provider");
            InstallToolboxItems("JalroNia.Sybase", "Connect for ADO.NET Sybase Provider");
        }

        /// <summary>
        ///  Removes an assembly's toolbox items.
        /// </summary>
        /// <param name="partialName"></param>
        private void RemoveToolboxItems(string partialName)
        {
            // Only FileNotFoundException is caught and logged. Other load errors, a null toolbox
            // service or a failing RemoveToolboxItem still propagate to the caller.
            try
            {
                Assembly assembly = LoadAssembly(partialName);
                IToolboxService toolboxService = (IToolboxService)GetService(typeof(IToolboxService));
                // The static ToolboxService reads the items from the assembly, while the instance
                // from GetService changes the shell toolbox; the two are different objects.
                ICollection toolboxItems = ToolboxService.GetToolboxItems(assembly, null);
                foreach (ToolboxItem toolboxItem in toolboxItems)
                {
                    toolboxService.RemoveToolboxItem(toolboxItem);
                }
            }
            catch (FileNotFoundException ex)
            {
                CommonUtility.LogErrorInEventLog(ex);
            }
        }

        /// <summary>
        /// Installs an assembly's toolbox items.
        /// </summary>
        /// <param name="partialName"></param>
        private void InstallToolboxItems(string partialName, string tabName)
        {
            // Same failure rules as RemoveToolboxItems: a missing assembly is logged and skipped,
            // anything else propagates.
            try
            {
                Assembly assembly = LoadAssembly(partialName);
                IToolboxService toolboxService = (IToolboxService)GetService(typeof(IToolboxService));
                ICollection toolboxItems = ToolboxService.GetToolboxItems(assembly, null);
                foreach (ToolboxItem toolboxItem in toolboxItems)
                {
                    toolboxService.AddToolboxItem(toolboxItem, tabName);
                }
            }
            catch (FileNotFoundException ex)
            {
                CommonUtility.LogErrorInEventLog(ex);
            }
        }

        /// <summary>
        /// Loads an Assembly
        /// </summary>
        private Assembly LoadAssembly(string partialName)
        {
            StringBuilder fullName = new StringBuilder(partialName);
            fullName.AppendFormat(",Version={0},Culture={1},PublicKeyToken={2}",
                "3.5.0.0",
                "Neutral",
                "c84cd5c63851e072");

            AssemblyName name = new AssemblyName(fullName.ToString());
            // Throws FileNotFoundException when the provider assembly is not installed; the
            // toolbox helpers catch that one case so a missing provider does not stop the others.
            return Assembly.Load(name);
        }
        #endregion

        #region "From IVsInstalledProduct"
        /// <summary>
        /// Provides the Identifier of the bitmap that will be displayed on
        /// the splash screen in the About Dialog.
        /// </summary>
        public int IdBmpSplash(out uint pIdBmp)
        {
            // 200 and 400 are resource IDs in the package's own resources and must exist there for
            // the About dialog.
            pIdBmp = 200;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Provides the ID to the icon representing your product in the About dialog.
        /// </summary>
        public int IdIcoLogoForAboutbox(out uint pIdIco)
        {
            pIdIco = 400;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Product Official Name in the ABOUT box and Help/About message. 
        /// </summary>
        public int OfficialName(out string pbstrName)
        {
            pbstrName = GetResourceString("@131");
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Returns ProductDetails text for Installed Product dialog
        /// </summary>
        public int ProductDetails(out string pbstrProductDetails)
        {
            pbstrProductDetails = GetResourceString("@132");
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Provides the Product's Product ID. 
        /// </summary>
        public int ProductID(out string pbstrPID)
        {
            pbstrPID = GetResourceString("@133");
            return VSConstants.S_OK;
        }
        #endregion


        internal string GetResourceString(string resourceName)
        {
            string resourceValue;
            IVsResourceManager resourceManager = (IVsResourceManager)GetService(typeof(SVsResourceManager));
            Guid guidPackage = this.GetType().GUID;
            // The package's own Guid (from its Guid attribute) tells the shell which satellite
            // resources to search; -1 asks for the default language. Names such as "@131" refer to
            // string table IDs.
            int hr = resourceManager.LoadResourceString(ref guidPackage, -1, resourceName, out resourceValue);
            // Turns a failed HRESULT into an exception, so the About box callers never return a
            // null string with S_OK.
            ErrorHandler.ThrowOnFailure(hr);

            return resourceValue;
        }
	}
	#region ResourceForDataTools static class

    /// <summary>
    /// a static class to hold some common utility functions thru out the data provider code.
    /// These will get the localized error string specific to the operating system culture
    /// </summary>
    static class ResourceForDataTools
    {
        /// <summary>
        /// Created once, on first use of the class; it looks up the
        /// JalroNia.VisualStudio.DataTools.Resources base name in this assembly.
        /// </summary>
        static private ResourceManager ResManager = new ResourceManager("JalroNia.VisualStudio.DataTools.Resources",
            Assembly.GetExecutingAssembly());

        /// <summary>
        /// Uses the current UI culture; returns null when the name is not found.
        /// </summary>
        internal static string GetString(string name)
        {
            return ResManager.GetString(name);
        }

        /// <summary>
        /// Uses the given culture, falling back through parent cultures to the neutral resources.
        /// </summary>
        internal static string GetString(string name, CultureInfo culture)
        {
            return ResManager.GetString(name, culture);
        }
    }
    #endregion
}
