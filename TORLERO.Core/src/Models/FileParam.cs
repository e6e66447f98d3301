/*
 * Names a local file path to upload under a multipart form key.
 */
namespace TORLERO.Core.Models
{

    public class FileParam
    {
        public string Key;

        public string Path;

        public FileParam(string key, string path)
        {
            Key = key;
            Path = path;
        }
    }
}
