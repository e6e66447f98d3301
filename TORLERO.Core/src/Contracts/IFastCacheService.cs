/*
 * Synchronous key-value store contract: typed getters that take a fallback default, matching
 * setters, object storage and key removal.
 */
namespace TORLERO.Core.Contracts;

public interface IFastCacheService
{
    bool GetBoolean(string key, bool defaultValue);

    int GetInt(string key, int defaultValue);

    float GetFloat(string key, float defaultValue);

    string GetString(string key, string defaultValue);
    
    T GetObject<T>(string key);
    
    void PutBoolean(string key, bool value);

    void PutInt(string key, int value);

    void PutFloat(string key, float value);

    void PutString(string key, string value);
    
    /// <summary>
    /// Stored objects are limited to reference types.
    /// </summary>
    void PutObject<T>(string key, T value) where T : class;

    void Remove(string key);
}
