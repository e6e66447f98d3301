/*
 * Carries a named value that is sent as a form field in a request body.
 */
namespace TORLERO.Core.Models
{

    public class BodyParam
    {
        public string Key;

        public object Value;

        public BodyParam(string key, object value)
        {
            Key = key;
            Value = value;
        }
    }
}
