/*
 * Lets options be changed at run time and saved. Update applies the caller's changes to the
 * monitor's current value and rewrites that section of the JSON file with the serialised value. It
 * then reloads the configuration root. Other top-level properties of the file are kept.
 */
using System;
using System.Collections.Generic;
using Elvotix.Environment.TestTool.Domain.Exceptions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Elvotix.Environment.TestTool.Infrastructure.Settings
{
    public sealed class WritableOptions<TOptions> : IWritableOptions<TOptions>
        where TOptions : class, new()
    {
        private readonly IOptionsMonitor<TOptions> _options;
        private readonly IConfigurationRoot        _configuration;
        private readonly string                    _section;
        /// <summary>
        /// The file is resolved once, at construction, relative to the host's content root.
        /// </summary>
        private readonly IFileInfo                 _file;

        public WritableOptions(IHostEnvironment          environment,
                               IOptionsMonitor<TOptions> options,
                               IConfigurationRoot        configuration,
                               string                    section,
                               string                    file)
        {
            if (environment == null)
                throw new ArgumentNullException(nameof(environment));

            _options       = options ?? throw new ArgumentNullException(nameof(options));
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _section       = section ?? throw new ArgumentNullException(nameof(section));
            // GetFileInfo does not check that the file exists; a missing file only causes a
            // failure when Update reads it.
            _file          = environment.ContentRootFileProvider.GetFileInfo(file);
        }

        /// <summary>
        /// CurrentValue comes from the options monitor, so it reflects the last configuration
        /// reload.
        /// </summary>
        public TOptions Value => _options.CurrentValue;

        public void Update(Action<TOptions> applyChanges)
        {
            // The changes mutate the monitor's current object in place. With a null action, the
            // file is just rewritten from the current values.
            applyChanges?.Invoke(Value);

            // The same object is read again through Value, so the changes just applied are what
            // gets written.
            UpdateFile(_file, Value);

            // Reload re-reads every configuration provider, so the options monitor rebinds from
            // the written file.
            _configuration.Reload();
        }

        private void UpdateFile(IFileInfo file, TOptions value)
        {
            // PhysicalPath is null for a file that is not on disk, in which case ReadAllText
            // throws.
            var physicalFile = file.PhysicalPath;
            // The whole file must parse as one JSON object, or JObject.Parse throws.
            var contents     = JObject.Parse(System.IO.File.ReadAllText(physicalFile));
            // Nested values are written indented, null properties are omitted, and enums are
            // written as their names instead of numbers.
            var serializerSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore,
                Converters = new List<JsonConverter>
                {
                    new StringEnumConverter()
                }
            };

            // The section property is replaced as a whole. Any keys in the file that the
            // serialised value lacks, including ones whose values are null, disappear from that
            // section.
            contents[_section] = JObject.Parse(JsonConvert.SerializeObject(value, serializerSettings));

            // The enum and null settings were already applied when the section was serialised;
            // this pass only formats the whole document.
            var output = JsonConvert.SerializeObject(contents, Formatting.Indented);
            System.IO.File.WriteAllText(physicalFile, output);
        }
    }
}
