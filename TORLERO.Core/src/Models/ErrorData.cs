/*
 * Holds an error message that can be set through the constructor or afterwards.
 */
namespace TORLERO.Core.Models
{
    public class ErrorData
    {
        public string Message { get; set; }

        public ErrorData()
        {

        }
        public ErrorData(string msg)
        {
            Message = msg;
        }
    }
}
