/*
 * Exposes one manifest resource of an assembly as an IFileInfo, so file-provider consumers can
 * open it as a stream.
 */
using Microsoft.Extensions.FileProviders;
using System;
using System.IO;
using System.Reflection;

namespace TORLERO.Core.Providers
{
    internal class EmbededResourceFileInfo(Assembly assembly, string fileName) : IFileInfo
    {
        private readonly Assembly assembly = assembly;
        private readonly string fileName = fileName;

        public bool Exists => assembly.GetManifestResourceInfo(fileName) != null;

        /// <summary>
        /// Length is reported as zero, and LastModified as the current time on each read, because
        /// neither is taken from the resource.
        /// </summary>
        public long Length => 0;

        public string PhysicalPath => null;

        public string Name => fileName;

        public DateTimeOffset LastModified => DateTimeOffset.Now;

        public bool IsDirectory => false;

        public Stream CreateReadStream()
            => assembly.GetManifestResourceStream(fileName);
    }
}
