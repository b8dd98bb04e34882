using System;
using System.Collections.Generic;
using System.IO;
using LanneTra.Model;

namespace Security.Tests
{
    /// <summary>
    /// The model started once for the test run as the program starts it (Constructor.Init): a
    /// configuration with every setting at its default but the pool sizes, the case database's
    /// provider manager and a task pool.
    /// </summary>
    internal static class TestModel
    {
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
                    Model.MainModel.ProcessException += delegate(Exception ex) { lock (Errors) Errors.Add(ex); };
                    Model.MainModel.Init(config.Object, null, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins"),
                        "Security.Tests", P2CDatabase.DataProviderManager.Self, null, null, null);
                    Model.MainModel.InitTaskPool(1);
                    started = true;
                }
                return Model.MainModel;
            }
        }
    }
}
