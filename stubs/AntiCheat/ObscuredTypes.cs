// Replacement for the anti-cheat package's CodeStage.AntiCheat.ObscuredTypes (no registry serves
// it): ObscuredInt and ObscuredBool keep their value masked in memory and convert like int and
// bool; ObscuredPrefs keeps its values masked inside PlayerPrefs and reads back what it wrote.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        static readonly System.Random rng = new System.Random();
        readonly int key, hidden;
        ObscuredInt(int value) { key = rng.Next(1, int.MaxValue); hidden = value ^ key; }
        int Value => hidden ^ key;
        public static implicit operator ObscuredInt(int v) => new ObscuredInt(v);
        public static implicit operator int(ObscuredInt v) => v.Value;
        public static ObscuredInt operator ++(ObscuredInt v) => new ObscuredInt(v.Value + 1);
        public static ObscuredInt operator --(ObscuredInt v) => new ObscuredInt(v.Value - 1);
        public bool Equals(ObscuredInt o) => Value == o.Value;
        public override bool Equals(object o) => o is ObscuredInt x ? Equals(x) : o is int i && i == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }

    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        static readonly System.Random rng = new System.Random();
        readonly byte key, hidden;
        ObscuredBool(bool value) { key = (byte)rng.Next(1, 256); hidden = (byte)((value ? 1 : 0) ^ key); }
        bool Value => (hidden ^ key) == 1;
        public static implicit operator ObscuredBool(bool v) => new ObscuredBool(v);
        public static implicit operator bool(ObscuredBool v) => v.Value;
        public bool Equals(ObscuredBool o) => Value == o.Value;
        public override bool Equals(object o) => o is ObscuredBool x ? Equals(x) : o is bool b && b == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }

    /// <summary>Each value is stored XOR-masked with a key derived from its name, base64-encoded, under a
    /// masked name, so PlayerPrefs never holds it in the clear.</summary>
    public static class ObscuredPrefs
    {
        static byte[] Mask(string key) => Encoding.UTF8.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes("ob/" + key + "/" + Application.identifier)));
        static string PrefKey(string key) => Convert.ToBase64String(Encoding.UTF8.GetBytes("ob:" + key));
        static string Encode(string key, string value)
        {
            var b = Encoding.UTF8.GetBytes(value); var m = Mask(key);
            for (int i = 0; i < b.Length; i++) b[i] ^= m[i % m.Length];
            return Convert.ToBase64String(b);
        }
        static string Decode(string key, string stored)
        {
            var b = Convert.FromBase64String(stored); var m = Mask(key);
            for (int i = 0; i < b.Length; i++) b[i] ^= m[i % m.Length];
            return Encoding.UTF8.GetString(b);
        }
        public static bool HasKey(string key) => PlayerPrefs.HasKey(PrefKey(key));
        public static void DeleteKey(string key) => PlayerPrefs.DeleteKey(PrefKey(key));
        public static void SetString(string key, string value) => PlayerPrefs.SetString(PrefKey(key), Encode(key, "s" + value));
        public static string GetString(string key, string defaultValue = "")
        {
            if (!HasKey(key)) return defaultValue;
            var v = Decode(key, PlayerPrefs.GetString(PrefKey(key)));
            return v.Length > 0 && v[0] == 's' ? v.Substring(1) : defaultValue;
        }
        public static void SetInt(string key, int value) => PlayerPrefs.SetString(PrefKey(key), Encode(key, "i" + value));
        public static int GetInt(string key, int defaultValue = 0)
        {
            if (!HasKey(key)) return defaultValue;
            var v = Decode(key, PlayerPrefs.GetString(PrefKey(key)));
            return v.Length > 0 && v[0] == 'i' && int.TryParse(v.Substring(1), out var i) ? i : defaultValue;
        }
        public static void Save() => PlayerPrefs.Save();
    }
}
