using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using dorlafen.Interfaces.Gui;
using LanneTra.Model;
using Xunit;

// The model is one for the process: classes that open and close its active case run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// The model started once for the test run as the program starts it (Constructor.Init): a
    /// configuration with every setting at its default but the pool sizes, the date format and the log options, blank images, the case database's
    /// provider manager and a task pool.
    /// </summary>
    internal static class TestModel
    {
        /// <summary>
        /// Blank pictures for the images a report copies beside itself.
        /// </summary>
        private class BlankImages : IImageKeeper
        {
            public Image GetImage(string name)
            {
                return new Bitmap(1, 1);
            }
        }

        public static readonly List<Exception> Errors = new List<Exception>();
        private static bool started;

        public static Model Start()
        {
            lock (Errors)
            {
                if (!started)
                {
                    Fake<IConfig> config = new Fake<IConfig>();
                    config.Values["LocalPriorityPoolSize"] = 2;
                    config.Values["LocalWorkPoolSize"] = 2;
                    config.Values["TempFolder"] = Path.GetTempPath();
                    config.Values["SearchMaxHitResults"] = ulong.MaxValue;
                    config.Values["DateTimeFormat"] = "yyyy-MM-dd HH:mm";
                    config.Values["LogOptions"] = new Fake<ILogOptions>().Object;
                    Model.MainModel.ProcessException += delegate(Exception ex) { lock (Errors) Errors.Add(ex); };
                    Model.MainModel.Init(config.Object, new BlankImages(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins"),
                        "Security.Tests", P2CDatabase.DataProviderManager.Self, null, null, null);
                    Model.MainModel.InitTaskPool(1);
                    started = true;
                }
                return Model.MainModel;
            }
        }
    }
}
