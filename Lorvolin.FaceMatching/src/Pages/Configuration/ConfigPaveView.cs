using System;
using System.Windows;
using System.Windows.Controls;

using Genetec.Sdk.Workspace;
using Genetec.Sdk;

namespace Lorvolin.FaceMatching.Pages.Configuration
{
    public partial class ConfigPaveView : UserControl
    {
        //============================================================//
        // Properties

        /// <summary>
        /// Gets the reference to the SDK object. 
        /// </summary>
        private IEngine Sdk { get; set; }

        /// <summary>
        /// Gets the reference to the workspace. 
        /// </summary>
        private Genetec.Sdk.Workspace.Workspace Workspace { get; set; }

        /// <summary>
        /// Gets the reference to the presenter object.
        /// </summary>
        public ConfigPageFaceMatching Presenter { get; private set; }

        /// <summary>
        /// Subscribe to events sent by the SDK.
        /// </summary>
        private void SubscribeSdk()
        {
            // Sdk stays null until Initialize runs, so subscribing or unsubscribing earlier does
            // nothing instead of throwing.
            if (Sdk != null)
            {
                Sdk.LoggedOn += OnLoggedOn;
                Sdk.LoggedOff += OnLoggedOff;
                Sdk.EntityInvalidated += OnEntityInvalidated;
            }
        }
        /// <summary>
        /// Unsubscribes from events sent by the SDK.
        /// </summary>
        private void UnsubscribeSdk()
        {
            if (Sdk != null)
            {
                // Mirrors SubscribeSdk so the SDK keeps no references to this view after Dispose.
                Sdk.LoggedOn -= OnLoggedOn;
                Sdk.LoggedOff -= OnLoggedOff;
                Sdk.EntityInvalidated -= OnEntityInvalidated;
            }
        }

        /// <summary>
        /// Called when we are connected. At this point, we can start 
        /// doing SDK calls.
        /// </summary>
        private void OnLoggedOn(object sender, LoggedOnEventArgs e)
        {
        }

        /// <summary>
        /// Called when we are logged off.
        /// </summary>
        private void OnLoggedOff(object sender, LoggedOffEventArgs e)
        {
        }

        /// <summary>
        /// Called when an entity is modified in the directory.
        /// </summary>
        private void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
        }

        //********************************************************************//
        // Initialization and disposal.

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="presenter">A reference to the presenter object.</param>
        public ConfigPaveView(ConfigPageFaceMatching presenter)
        {
            // Presenter is set before InitializeComponent so anything built from the XAML can
            // already reach it.
            Presenter = presenter;
            InitializeComponent();
        }

        /// <summary>
        /// Called by the presenter after it is passed the workspace object.
        /// </summary>
        /// <param name="workspace">The workspace from the presenter.</param>
        public void Initialize(Genetec.Sdk.Workspace.Workspace workspace)
        {
            // A null workspace is rejected before any field changes, leaving the view
            // uninitialized.
            if (workspace == null)
            {
                throw new ArgumentNullException("workspace");
            }
            Workspace = workspace;
            Sdk = workspace.Sdk;
            // Calling Initialize twice subscribes the handlers twice, because nothing unsubscribes
            // first.
            SubscribeSdk();
        }

        /// <summary>
        /// Hook to do last minute cleanup.
        /// </summary>
        /// <remarks>
        /// Unsubscribes from the SDK events.
        /// </remarks>
        public void Dispose()
        {
            // Must be called by the owner; this class does not implement IDisposable, so nothing
            // calls Dispose automatically.
            UnsubscribeSdk();
        }
    }
}
