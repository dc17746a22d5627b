namespace WpfConfigTool.Tests
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Reflection;
    using DataAccessLayer;
    using PearlCommsComponent;
    using WpfConfigTool.Model;
    using Xunit;

    /// <summary>
    /// The tests' project database: a fresh file made from Schema.sql (beside the tests) on first
    /// use. Its name is the ConnectionString of the tests' App.config, which the DataAccessLayer
    /// reads. PanelViewModel, LoopVM and NetworkInfoVM hold fields of WPF types, which Mono cannot
    /// load, so the tests reach the jobs through the model, the zone view model and the comms code
    /// beneath them.
    /// </summary>
    public class ProjectDatabase
    {
        public ProjectDatabase()
        {
            string dataSource = ConfigurationManager.AppSettings["ConnectionString"].Substring("Data Source=".Length);
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dataSource));
        }

        internal static DataAccessLayerBaseClass Dal
        {
            get { return DataAccessLayerFactory.GetDataAccessLayer(); }
        }

        /// <summary>
        /// A new stand-alone panel made current, with its settings and programs loaded as
        /// PanelViewModel.AddNewFirePanel loads them.
        /// </summary>
        internal static FirePanel NewPanel(string name, byte numberOfZones = 8)
        {
            FirePanel panel = new FirePanel
            {
                Description = name,
                PanelType = 1,
                PanelTypeName = "Pearl",
                NumberOfZones = numberOfZones,
                NumberOfLoops = 2
            };
            FirePanel.CurrentPanel = panel;
            panel.PanelSettings = new PanelSettings(0, 0, 1);
            panel.VdSCardSettings = new VdSCardSettings(0, 0, 1);
            panel.CommsCardSetting = new CommsCardSettings(0, 0, 1);
            panel.TVPrograms = panel.LoadTVPrograms(0, 0);
            panel.TODPrograms = panel.LoadTODPrograms(0, 0);
            panel.Users = panel.LoadUsers(0, 0);
            panel.SoftKeys = panel.LoadSoftKeys(0, 0);
            panel.Vops = panel.LoadVops();
            panel.GasProfies = panel.LoadGasProfiles();
            panel.ConfigData = new ConfigData();
            return panel;
        }

        /// <summary>
        /// Calls a private method of the code under test: the job methods whose callers show WPF
        /// dialogs.
        /// </summary>
        internal static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }

    [CollectionDefinition("Project")]
    public class ProjectCollection : ICollectionFixture<ProjectDatabase>
    {
    }

    /// <summary>
    /// What a ProgressDialog gives a worker: its text, and no interruption.
    /// </summary>
    internal class Worker : IProgressWorker
    {
        private readonly string _info;

        internal Worker(string info)
        {
            _info = info;
        }

        public void OnFinished()
        {
        }

        public bool IsInterrupted()
        {
            return false;
        }

        public string GetDialogInfo()
        {
            return _info;
        }

        public void OnUpdateStatusMessage(string message)
        {
        }

        public void RecordStepXofY(string label, int stepNo, int totalSteps)
        {
        }

        public void UpdateIndeterminateStep(string description)
        {
        }
    }
}
