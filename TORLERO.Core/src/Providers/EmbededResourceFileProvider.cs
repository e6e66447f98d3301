/*
 * Serves embedded resources through IFileProvider by prefixing each requested subpath with a
 * namespace. Directory listings come back as not found, and watching yields a token that never
 * fires.
 */
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.FileProviders.Internal;
using Microsoft.Extensions.Primitives;
using System.Reflection;

namespace TORLERO.Core.Providers
{
    internal class EmbededResourceFileProvider(Assembly assembly, string assemblyNamespace) : IFileProvider
    {
        private readonly Assembly assembly = assembly;
        private readonly string assemblyNamespace = assemblyNamespace;

        public IDirectoryContents GetDirectoryContents(string subpath) => 
            NotFoundDirectoryContents.Singleton;

        public IFileInfo GetFileInfo(string subpath)
        {
            // The namespace and subpath are joined with a dot, so namespace "A.B" and subpath
            // "c.json" give "A.B.c.json". An unknown name yields a file info whose Exists is
            // false.
            var fileName = assemblyNamespace + "." + subpath;
            return new EmbededResourceFileInfo(assembly, fileName);
        }

        public IChangeToken Watch(string filter) => NullChangeToken.Singleton;
    }
}
