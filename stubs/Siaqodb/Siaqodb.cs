// Stand-in for the Siaqodb object store (namespace Sqo): a small working store, one JSON file a type.
// Each stored type T is the file "<T.FullName>. <T's assembly name>.sqo" in the store's folder, a
// plain JSON array of the objects (Json.NET, default settings). A type is read on first use and its
// file is rewritten on each change (bulk inserts write at EndBulkInsert).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Sqo
{
    public static class SiaqodbConfigurator
    {
        public static void SetLicense(string licenseKey) { }
    }

    public class Siaqodb
    {
        static readonly JsonSerializerSettings ReadSettings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };
        readonly string folder;
        readonly Dictionary<Type, List<object>> types = new Dictionary<Type, List<object>>();
        readonly HashSet<Type> bulk = new HashSet<Type>();
        readonly object gate = new object();

        public Siaqodb(string path)
        {
            if (!Directory.Exists(path)) throw new DirectoryNotFoundException("Siaqodb folder not found: " + path);
            folder = path;
        }

        string PathOf(Type t) { return Path.Combine(folder, t.FullName + ". " + t.Assembly.GetName().Name + ".sqo"); }

        List<object> Objects(Type t)
        {
            List<object> list;
            if (types.TryGetValue(t, out list)) return list;
            list = new List<object>();
            string file = PathOf(t);
            if (File.Exists(file))
            {
                var read = (IList)JsonConvert.DeserializeObject(File.ReadAllText(file), typeof(List<>).MakeGenericType(t), ReadSettings);
                if (read != null) foreach (object o in read) if (o != null) list.Add(o);
            }
            types[t] = list;
            return list;
        }

        void Write(Type t)
        {
            if (bulk.Contains(t)) return;
            string file = PathOf(t), tmp = file + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(Objects(t)));
            File.Move(tmp, file, true);
        }

        int IndexOf(List<object> list, object obj)
        {
            for (int i = 0; i < list.Count; i++) if (ReferenceEquals(list[i], obj)) return i;
            return -1;
        }

        static object ValueOf(object obj, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            Type t = obj.GetType();
            FieldInfo f = t.GetField(name, flags) ?? t.GetField("<" + name + ">k__BackingField", flags);
            if (f != null) return f.GetValue(obj);
            PropertyInfo p = t.GetProperty(name, flags);
            if (p != null) return p.GetValue(obj);
            throw new ArgumentException("Field " + name + " not found on " + t.FullName);
        }

        int IndexBy(List<object> list, string field, object obj)
        {
            object key = ValueOf(obj, field);
            for (int i = 0; i < list.Count; i++) if (Equals(ValueOf(list[i], field), key)) return i;
            return -1;
        }

        /// <summary>The stored objects of T (a snapshot list, so the caller may store while reading it).</summary>
        public IEnumerable<T> Cast<T>()
        {
            lock (gate) return Objects(typeof(T)).Cast<T>().ToList();
        }

        public IEnumerable<T> Query<T>() { return Cast<T>(); }

        /// <summary>Adds the object, or writes it again if this very object is already stored.</summary>
        public void StoreObject(object obj)
        {
            lock (gate)
            {
                List<object> list = Objects(obj.GetType());
                if (IndexOf(list, obj) < 0) list.Add(obj);
                Write(obj.GetType());
            }
        }

        /// <summary>Replaces the stored object whose member <paramref name="fieldName"/> equals obj's; false if none does.</summary>
        public bool UpdateObjectBy(string fieldName, object obj)
        {
            lock (gate)
            {
                List<object> list = Objects(obj.GetType());
                int i = IndexBy(list, fieldName, obj);
                if (i < 0) return false;
                list[i] = obj;
                for (int j = list.Count - 1; j >= 0; j--) if (j != i && ReferenceEquals(list[j], obj)) list.RemoveAt(j);
                Write(obj.GetType());
                return true;
            }
        }

        /// <summary>Deletes the stored objects whose member <paramref name="fieldName"/> equals obj's; false if none does.</summary>
        public bool DeleteObjectBy(string fieldName, object obj)
        {
            lock (gate)
            {
                List<object> list = Objects(obj.GetType());
                object key = ValueOf(obj, fieldName);
                if (list.RemoveAll(o => Equals(ValueOf(o, fieldName), key)) == 0) return false;
                Write(obj.GetType());
                return true;
            }
        }

        public void Delete(object obj)
        {
            lock (gate)
            {
                List<object> list = Objects(obj.GetType());
                int i = IndexOf(list, obj);
                if (i < 0) return;
                list.RemoveAt(i);
                Write(obj.GetType());
            }
        }

        public void DropType<T>()
        {
            lock (gate)
            {
                types[typeof(T)] = new List<object>();
                File.Delete(PathOf(typeof(T)));
            }
        }

        public void StartBulkInsert(params Type[] bulkTypes)
        {
            lock (gate) foreach (Type t in bulkTypes) bulk.Add(t);
        }

        public void EndBulkInsert(params Type[] bulkTypes)
        {
            lock (gate) foreach (Type t in bulkTypes) { bulk.Remove(t); Write(t); }
        }

        public void Flush()
        {
            lock (gate) foreach (Type t in types.Keys.ToList()) Write(t);
        }

        public void Close()
        {
            lock (gate) { Flush(); types.Clear(); }
        }
    }
}
