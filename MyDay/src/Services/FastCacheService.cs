/*
 * Wraps MAUI Preferences as a typed key-value store, keeping objects as JSON strings under their
 * key. CacheManager uses its string methods, and GetObject and PutObject share the same JSON
 * encoding.
 */
using TORLERO.Core.Contracts;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MyDay.Services;

public class FastCacheService : IFastCacheService
{
    public FastCacheService() { }

    public bool GetBoolean(string key, bool defaultValue)
    {
        return Preferences.Get(key, defaultValue);
    }

    public float GetFloat(string key, float defaultValue)
    {
        return Preferences.Get(key, defaultValue);
    }

    public int GetInt(string key, int defaultValue)
    {
        return Preferences.Get(key, defaultValue);
    }

    public T GetObject<T>(string key)
    {
        var val = GetString(key, "");

        // A missing key and an empty stored string both give default(T), which is null for
        // reference types.
        if (string.IsNullOrEmpty(val))
            return default;

        return JsonConvert.DeserializeObject<T>(val);
    }

    public string GetString(string key, string defaultValue)
    {
        return Preferences.Get(key, defaultValue);
    }

    public void PutBoolean(string key, bool value)
    {
        Preferences.Set(key, value);
    }

    public void PutFloat(string key, float value)
    {
        Preferences.Set(key, value);
    }

    public void PutInt(string key, int value)
    {
        Preferences.Set(key, value);
    }

    public void PutObject<T>(string key, T value) where T : class
    {
        // A null object is stored as an empty string, so GetObject later returns default, and
        // CacheManager.Get treats the key as missing.
        PutString(key, value != null ? JsonConvert.SerializeObject(value) : "");
    }

    public void PutString(string key, string value)
    {
        Preferences.Set(key, value);
    }

    public void Remove(string key)
    {
        // Checking first makes removing an absent key a no-op.
        if (Preferences.ContainsKey(key))
            Preferences.Remove(key);
    }
}
