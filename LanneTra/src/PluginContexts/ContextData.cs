/*
 * Holds the parameter objects and virtual-folder plugin names for one URL. The public lists
 * parameters and VFMountPlugins carry the state, while the private dictionaries index it.
 * ParseParams must run once after those lists are filled from outside, as
 * EvidenceContextData.Create does, before the type indexer, ReplaceParameter or DeleteParameter
 * can see loaded entries. Later changes go through AddParameter, ReplaceParameter, DeleteParameter
 * and AddVirtualFolder, which update list and dictionary together under a lock on the instance,
 * and GetLockContext hands out a lock object per parameter type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using dorlafen.Interfaces.CaseDB;
using LanneTra.NodesLogic;
using UtilsLib.Generic;
using System.Xml.Serialization;
using LanneTra.Model;

namespace LanneTra.PluginContexts
{
    [Serializable]
    public class ContextData
    {
        ObjectRef<DeletedFileReSearching> selection;
        public bool IsVirtualFolder = false;
        public List<string> VFMountPlugins;

        /// <summary>
        /// Все параметры которые прочитаны например из файла контекста
        /// хранится объединение параметров из обоих полей: parameters и parsedParametrs
        /// </summary>
        [XmlArray]
        [
            XmlArrayItem(typeof(NEMXContext.EDBParams)),
            XmlArrayItem(typeof (NEMXContext.PSTParams)),
            XmlArrayItem(typeof(ImageContext.NTFSData)),
            XmlArrayItem(typeof(CounterParams)),
            XmlArrayItem(typeof(ImageContext.ImageData)),
            XmlArrayItem(typeof(NEMXContext.GroupWiseParams)),
            XmlArrayItem(typeof (ImageContext.NTFSParams)),
            XmlArrayItem(typeof (SmartAnalyzerParams)),
            XmlArrayItem(typeof (ImageContext.ImageParams)),
            XmlArrayItem(typeof (NEMXContext.NSFParams))
        ]
        public ArrayList parameters = new ArrayList();

        /// <summary>
        /// Уникальный ключ для ContextData
        /// если директории, то это URL директории, если это ImageFile, то URL ImageFile
        /// </summary>
        public string URL = "";

        /// <summary>
        /// Maps each parameter's exact runtime type to the object, so at most one parameter per
        /// type exists, and a lookup by a base or interface type finds nothing; Dictionary.Add
        /// throws on a second object of the same type.
        /// </summary>
        Dictionary<Type, object> parsedParametrs = new Dictionary<Type, object>();

        /// <summary>
        /// The constructor registers one lock object for each of the same ten types that may appear
        /// in parameters; they are created per instance, so two contexts never share a type lock.
        /// </summary>
        Dictionary<Type, object> parametersLocks = new Dictionary<Type, object>();
        /// <summary>
        /// Shared by every type that has no lock of its own.
        /// </summary>
        object defaultParameterLock = new object();

        public ContextData()
        {
            parametersLocks.Add(typeof (NEMXContext.EDBParams), new object());
            parametersLocks.Add(typeof (NEMXContext.NSFParams), new object());
            parametersLocks.Add(typeof (NEMXContext.GroupWiseParams), new object());
            parametersLocks.Add(typeof (NEMXContext.PSTParams), new object());
            parametersLocks.Add(typeof (ImageContext.ImageParams), new object());
            parametersLocks.Add(typeof (ImageContext.NTFSData), new object());
            parametersLocks.Add(typeof (ImageContext.NTFSParams), new object());
            parametersLocks.Add(typeof (CounterParams), new object());
            parametersLocks.Add(typeof (ImageContext.ImageData), new object());
            parametersLocks.Add(typeof (SmartAnalyzerParams), new object());
        }

        /// <summary>
        /// Plain get and set of selection, without taking the instance lock.
        /// </summary>
        public void SetSelection(ObjectRef<DeletedFileReSearching> val)
        {
            selection = val;
        }

        public ObjectRef<DeletedFileReSearching> GetSelection()
        {
            return selection;
        }

        /// <summary>
        /// Выполняется загрузка контекста на провайдер данных
        /// </summary>
        /// <param name="provider"></param>
        public void SetProvider(IDataProvider provider)
        {
            // Only entries implementing IDatabaseParameter are attached to the provider; all
            // others are skipped.
            foreach (object param in parameters)
            {
                IDatabaseParameter dbParam = param as IDatabaseParameter;
                if (dbParam != null)
                {
                    dbParam.SetProvider(provider);
                }
            }
        }

        /// <summary>
        /// Параметры раскладываются по типам, а плагины виртуальных папок заносятся в карту
        /// </summary>
        internal void ParseParams()
        {
            foreach (object param in parameters)
            {
                // Running this twice on one instance throws, because the same types would be added
                // again.
                parsedParametrs.Add(param.GetType(), param);
            }

            if (VFMountPlugins != null)
            {
                foreach (string plugin in VFMountPlugins)
                {
                    // Values stay null; the map only serves as a set for CheckVFMPlugins and
                    // AddVirtualFolder.
                    vfPluginsMap.Add(plugin, null);
                }
            }
        }

        /// <summary>
        /// Возвращает объект который надо заблокировать чтобы защитить доступ к контексту
        /// </summary>
        /// <returns></returns>
        public object GetLockContext(Type lockType)
        {
            object res = null;
            lock (this)
            {
                // An unregistered type gets the shared default lock plus a trace warning, so all
                // such types block one another.
                if (!parametersLocks.TryGetValue(lockType, out res))
                {
                    System.Diagnostics.Trace.WriteLine("Lock for context type: " + lockType.ToString() + " is absent, add lock for this type, or program will be deadlocked", "Warning");
                    res = defaultParameterLock;
                }
            }
            return res;
        }

        /// <summary>
        /// Для получения доступа к любому параметру, которые могут присутствовать в этом контексте
        /// </summary>
        /// <param name="parameterType"></param>
        /// <returns></returns>
        public object this[Type parameterType]
        {
            get
            {
                object obj = null;
                lock (this)
                {
                    // Leaves obj null when no parameter of exactly that type was parsed or added.
                    parsedParametrs.TryGetValue(parameterType, out obj);
                }
                return obj;
            }
        }

        public void AddParameter(object obj)
        {
            lock (this)
            {
                // The dictionary is updated first, so a duplicate type throws before the list
                // changes, and both stay in step.
                parsedParametrs.Add(obj.GetType(), obj);
                parameters.Add(obj);
            }
        }

        public void ReplaceParameter(object obj)
        {
            lock (this)
            {
                object old = null;
                // Three cases: a new type is added; an old IDatabaseParameter stays in both
                // collections and is updated in place through Replace; any other old object is
                // removed and the new one added. The nested AddParameter re-enters this lock,
                // which Monitor allows.
                if (!parsedParametrs.TryGetValue(obj.GetType(), out old))
                {
                    AddParameter(obj);
                }
                else
                {
                    IDatabaseParameter dbParam = old as IDatabaseParameter;
                    if (dbParam != null)
                    {
                        dbParam.Replace(obj as IDatabaseParameter);
                    }
                    else
                    {
                        parameters.Remove(old);
                        parsedParametrs.Remove(obj.GetType());
                        AddParameter(obj);
                    }
                }
            }
        }

        /// <summary>
        /// Удаляет параметр из базы и из контекстной информации
        /// </summary>
        /// <param name="parameterType"></param>
        public bool DeleteParameter(Type parameterType)
        {
            object parameter = null;
            lock (this)
            {
                if (parsedParametrs.TryGetValue(parameterType, out parameter))
                {
                    parsedParametrs.Remove(parameterType);
                    // Both collections lose the entry before a database parameter also removes
                    // itself from the database; the result is true only when a parameter of that
                    // type was found.
                    parameters.Remove(parameter);

                    IDatabaseParameter databaseParameter = parameter as IDatabaseParameter;
                    if (databaseParameter != null)
                    {
                        databaseParameter.RemoveFromDatabase();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// это контекст nemx
        /// </summary>
        public bool IsNEMXDatabase
        {
            get
            {
                // Scans the list rather than the dictionary, so it also works before ParseParams;
                // is matches any implementation of INEMXParams.
                foreach (object par in parameters)
                {
                    if (par is NEMXContext.INEMXParams)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Это контекст для ntfs образа
        /// </summary>
        public bool IsNTFSImage
        {
            get
            {
                // is also matches types derived from NTFSParams, unlike the exact-type dictionary.
                foreach (object par in parameters)
                {
                    if (par is ImageContext.NTFSParams)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void AddVirtualFolder(IEnumerable<string> vtfPlugins)
        {
            lock (this)
            {
                // The flag is set even when vtfPlugins is null.
                IsVirtualFolder = true;
                if (vtfPlugins != null)
                {
                    if (VFMountPlugins == null)
                    {
                        // The first call copies the names into a new list and fills the map; later
                        // calls append only the names the map lacks, so with A mounted, passing A
                        // and B adds just B.
                        VFMountPlugins = new List<string>(vtfPlugins);
                        foreach (string plugin in vtfPlugins)
                        {
                            vfPluginsMap.Add(plugin, null);
                        }
                    }
                    else
                    {
                        foreach (string plugin in vtfPlugins)
                        {
                            if (!vfPluginsMap.ContainsKey(plugin))
                            {
                                vfPluginsMap.Add(plugin, null);
                                VFMountPlugins.Add(plugin);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors VFMountPlugins as a set, so membership checks do not scan the list.
        /// </summary>
        Dictionary<string, object> vfPluginsMap = new Dictionary<string, object>();
        /// <summary>
        /// Проверяет что для такого контента ранее уже маунтили все такие плагины
        /// </summary>
        /// <param name="vtfPlugins"></param>
        /// <returns>возвращает пустой список, если все плагины уже по разу замаунчены в данном уазанном контексте</returns>
        public List<string> CheckVFMPlugins(List<string> vtfPlugins)
        {
            lock (this)
            {
                // With no mounted list yet, the caller's own list comes back unchanged. Otherwise
                // a new list of unmounted names is built, so with A mounted, asking for A and B
                // gives B, and asking for A gives an empty list.
                if (VFMountPlugins != null)
                {
                    List<string> newPlugins = new List<string>();
                    foreach (string plugin in vtfPlugins)
                    {
                        if (!vfPluginsMap.ContainsKey(plugin))
                        {
                            newPlugins.Add(plugin);
                        }
                    }
                    return newPlugins;
                }
            }
            return vtfPlugins;
        }
    }
}
