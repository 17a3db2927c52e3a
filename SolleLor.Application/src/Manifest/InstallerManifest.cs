using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SolleLor.Application.WPF;
using SolleLor.Manifest.Remote;

namespace SolleLor.Manifest
{
    /// <summary>
    /// What the file store offers: the driver of each model, the software titles and the .NET runtimes they
    /// need, each with its version.
    /// </summary>
    public class InstallerManifest
    {
        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            Converters = { new StringEnumConverter(), new VersionConverter() }
        });

        private InstallerManifest(ManifestDocument document)
        {
            Document = document;
        }

        internal ManifestDocument Document { get; }

        /// <summary>
        /// Throws <see cref="InvalidDataException"/> when the stream holds no readable manifest.
        /// </summary>
        public static InstallerManifest FromStream(Stream stream)
        {
            try
            {
                using (var reader = new JsonTextReader(new StreamReader(stream)))
                {
                    return new InstallerManifest(Serializer.Deserialize<ManifestDocument>(reader)
                        ?? throw new InvalidDataException("The installer manifest is empty."));
                }
            }
            catch (JsonException e)
            {
                throw new InvalidDataException($"The installer manifest could not be read: {e.Message}", e);
            }
        }

        /// <summary>
        /// The runtimes that any of the titles needs.
        /// </summary>
        public IEnumerable<DotNetDependency> GetDotNetDependencies(IEnumerable<SoftwareTitle> titles) =>
            Document.DotNet
                .Where(d => d.RequiredBy.Intersect(titles).Any())
                .Select(d => new DotNetDependency(d.VersionString, d.Version))
                .ToList();

        /// <summary>
        /// Release takes the newest release entry. Beta takes the newest beta entry, or the newest release
        /// when there is no beta. Null when nothing fits.
        /// </summary>
        internal static T Choose<T>(IEnumerable<T> entries, VersionPriority priority, Func<T, VersionPriority> priorityOf, Func<T, Version> versionOf)
            where T : class
        {
            var list = entries.ToList();
            return list.Where(e => priorityOf(e) == priority).OrderByDescending(versionOf).FirstOrDefault()
                ?? list.Where(e => priorityOf(e) == VersionPriority.Release).OrderByDescending(versionOf).FirstOrDefault();
        }
    }
}
