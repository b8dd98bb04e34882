/*
 * Keeps one ContextData per URL for an evidence item and converts the whole set to and from a
 * string. Create reads either plain serialized text or base64 of encrypted text, then rebuilds
 * each context's indexes, fills the URL map and attaches the data provider; GetSerializedString
 * writes the encrypted base64 form. Lookups, creation and removal by URL run under a lock on the
 * instance and keep the public list and the private map in step, and UpdateSomeContextParameters
 * merges selected parameters from another instance.
 */
using dorlafen.Interfaces;
using dorlafen.Interfaces.CaseDB;
using System;
using System.Collections.Generic;
using LanneTra.NodesLogic;
using LanneTra.Utils;

namespace LanneTra.PluginContexts
{
    [Serializable]
    public class EvidenceContextData
    {
        /// <summary>
        /// Defaults to DateTime.MinValue; nothing in this class assigns it.
        /// </summary>
        public DateTime CreationTime = DateTime.MinValue;

        public List<ContextData> contextDatas = new List<ContextData>();
        /// <summary>
        /// Private index by URL, rebuilt in Create from the public list; each add and remove here
        /// touches both.
        /// </summary>
        Dictionary<string, ContextData> condextDataMap = new Dictionary<string, ContextData>();

        /// <summary>
        /// Order matters: UpdateSomeContextParameters takes the first of these types that an
        /// incoming context holds.
        /// </summary>
        private static Type[] paramsToSave = new Type[] { typeof(ImageContext.NTFSData) /*
                                                     *это плохой пример, так как этот параметр наличием своим сохраняемого контекста и не имеет смысла,
                                                     *пришлось добавить, так как виртуальные папки NTFS образов 
                                                     не имеют контекста как такового нет кроме этих папок
                                                     *и получилось, что создавался всегда новый контекст, не зависимо нужно ли это было или динамически*/
                                                    , typeof(ImageContext.ImageParams), typeof(CounterParams), typeof(ImageContext.ImageData) };

        public static EvidenceContextData Create(string data, IDataProvider provider)
        {
            if (data == null)
            {
                return null;
            }

            // Будем анализировать старые файлы кейсов
            // Сделано для совместимости с патчами
            string decryptedData = data;
            // Text containing the class name is taken as plain serialized data. Anything else must
            // be valid base64, or Convert.FromBase64String throws, and it is decrypted first.
            if (!data.Contains("EvidenceContextData"))
            {
                byte[] base64Decoded = Convert.FromBase64String(data);
                decryptedData = LogCryptor.Decrypt(base64Decoded);
            }

            EvidenceContextData ecd = Serializer<EvidenceContextData>.Deserialize(decryptedData);

            foreach (ContextData cd in ecd.contextDatas)
            {
                // ParseParams fills each context's type index before use, and two contexts with
                // the same URL make the map's Add throw.
                cd.ParseParams();
                ecd.condextDataMap.Add(cd.URL, cd);
                cd.SetProvider(provider);
            }
            return ecd;
        }

        public string GetSerializedString()
        {
            // Create's decoding branch reverses these steps: base64 decoding, then decryption,
            // then deserialization.
            string xmlDef = Serializer<EvidenceContextData>.Serialize(this);

            byte[] encryptedData = LogCryptor.Encrypt(xmlDef);

            return Convert.ToBase64String(encryptedData);
        }

        public static readonly Type[] LogableContextParams = new Type[]
                                                 { typeof (NEMXContext.EDBParams),
                                                 typeof (NEMXContext.NSFParams),
                                                 typeof (NEMXContext.GroupWiseParams),
                                                 typeof (NEMXContext.PSTParams),
                                                 typeof(ImageContext.NTFSParams)
                                                 };

        /// <summary>
        /// Built once from LogableContextParams and used only as a set of types.
        /// </summary>
        static Dictionary<Type, object> logableHelperMap = new Dictionary<Type, object>();
        static EvidenceContextData ()
        {
            foreach (Type logableType in LogableContextParams)
            {
                logableHelperMap.Add(logableType, null);
            }
        }

        public List<object> GetLogableParams(string url)
        {
            ContextData cd = null;
            lock (this)
            {
                if (condextDataMap.TryGetValue(url, out cd))
                {
                    List<object> res = new List<object>();

                    foreach (object param in cd.parameters)
                    {
                        // Matches exact runtime types only and skips null entries; an unknown URL
                        // yields null rather than an empty list.
                        if (param != null && logableHelperMap.ContainsKey(param.GetType()))
                        {
                            res.Add(param);
                        }
                    }
                    
                    return res;
                }
            }
            return null;
        }

        public ContextData GetContextData(string url)
        {
            ContextData cd = null;
            lock (this)
            {
                // Unlike JustGetContextData, a missing URL gets a new, empty context registered in
                // both the list and the map.
                if (!condextDataMap.TryGetValue(url, out cd))
                {
                    cd = new ContextData();
                    cd.URL = url;
                    condextDataMap.Add(url, cd);
                    contextDatas.Add(cd);
                }
            }

            return cd;
        }

        public ContextData JustGetContextData(string url)
        {
            ContextData cd = null;
            lock (this)
            {
                condextDataMap.TryGetValue(url, out cd);
            }

            return cd;
        }

        public void AddVirtualFolder(string url, IEnumerable<string> vtfPlugins)
        {
            lock (this)
            {
                // GetContextData takes the same lock again, which Monitor allows, so creation and
                // the plugin update happen as one step.
                ContextData cd = GetContextData(url);
                cd.AddVirtualFolder(vtfPlugins);
            }
        }

        /// <summary>
        /// Проверяет что для такого контента ранее уже маунтили все такие плагины
        /// </summary>
        /// <param name="url"></param>
        /// <param name="vtfPlugins"></param>
        /// <returns>возвращает пустой список, если все плагины уже по разу замаунчены в данном уазанном контексте</returns>
        public List<string> CheckVFMPlugins(string url, List<string> vtfPlugins)
        {
            ContextData cd = null;
            lock (this)
            {
                if (condextDataMap.TryGetValue(url, out cd))
                {
                    // An unknown URL returns the caller's list itself, as if none of the plugins
                    // were mounted.
                    return cd.CheckVFMPlugins(vtfPlugins);
                }
                return vtfPlugins;
            }
        }

        public void RemoveContextData(string url)
        {
            ContextData cd = null;
            lock (this)
            {
                if (condextDataMap.TryGetValue(url, out cd))
                {
                    contextDatas.Remove(cd);
                    condextDataMap.Remove(url);
                }
            }
        }

        public bool IsVirtualFolder(string url, ref List<string> VFMountPlugins)
        {
            ContextData cd = null;
            lock (this)
            {
                if (condextDataMap.TryGetValue(url, out cd))
                {
                    // The ref argument is only assigned when the URL is known, and then to the
                    // context's own list rather than a copy.
                    VFMountPlugins = cd.VFMountPlugins;
                    return cd.IsVirtualFolder;
                }
            }
            return false;
        }

        /// <summary>
        /// Очищает атрибуты генерируемые в процессе работы программы
        /// </summary>
        public void Clear()
        {
            lock (this)
            {
                // Both collections are emptied together so they stay in step.
                condextDataMap.Clear();
                contextDatas.Clear();
            }
        }

        public bool HasContextData(string url)
        {
            lock (this)
            {
                return condextDataMap.ContainsKey(url);
            }
        }

        public bool UpdateSomeContextParameters(EvidenceContextData newOne)
        {
            bool result = false;

            lock (this)
            {
                foreach (ContextData newData in newOne.contextDatas)
                {
                    ContextData ourData = null;
                    // Only the first non-null parameter in paramsToSave order is copied: if the
                    // incoming context holds both ImageParams and CounterParams, just ImageParams
                    // replaces ours. The indexer reads the incoming context's parsed dictionary,
                    // so newOne must already have been parsed, as Create does.
                    if (condextDataMap.TryGetValue(newData.URL, out ourData))
                    {
                        object newParam = null;
                        foreach (Type paramTypeToSave in paramsToSave)
                        {
                            newParam = newData[paramTypeToSave];
                            if (newParam != null)
                            {
                                break;
                            }
                        }

                        if (newParam != null)
                        {
                            ourData.ReplaceParameter(newParam);
                            result = true;
                        }
                    }
                    else
                    {
                        // An unknown URL adopts the incoming ContextData object itself, not a
                        // copy; the result is true whenever anything was replaced or added.
                        contextDatas.Add(newData);
                        condextDataMap.Add(newData.URL, newData);
                        result = true;
                    }
                }
            }

            return result;
        }        
    }
}
