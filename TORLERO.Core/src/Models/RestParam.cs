/*
 * Pairs a key and a value that are sent as a URL query parameter.
 */
namespace TORLERO.Core.Models
{

    public class RESTParam
    {
        public string Key;
        public object Value;

        public RESTParam(string key, object value)
        {
            Key = key;
            Value = value;
        }
    }
}
