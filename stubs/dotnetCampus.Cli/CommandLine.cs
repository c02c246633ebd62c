// Small working replacement for the part of dotnetCampus.CommandLine that the programs call, which no
// registry serves: "-Name value" or "--Name value" pairs bound to properties marked with [Option].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace dotnetCampus.Cli
{
    [AttributeUsage(AttributeTargets.Property)]
    public class OptionAttribute : Attribute
    {
        public OptionAttribute(string longName)
        {
            LongName = longName;
        }

        public string LongName { get; }
    }

    public class CommandLine
    {
        private readonly Dictionary<string, string> _options = new Dictionary<string, string>();

        public static CommandLine Parse(string[] args)
        {
            var commandLine = new CommandLine();
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i].StartsWith('-'))
                {
                    commandLine._options[args[i].TrimStart('-')] = args[++i];
                }
            }

            return commandLine;
        }

        /// <summary>
        /// Fills each [Option] property whose option was given; an absent option leaves it null.
        /// </summary>
        public T As<T>() where T : new()
        {
            var options = new T();
            foreach (PropertyInfo property in typeof(T).GetProperties())
            {
                var option = property.GetCustomAttribute<OptionAttribute>();
                if (option != null && _options.TryGetValue(option.LongName, out string? value))
                {
                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(options, Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
                }
            }

            return options;
        }
    }
}
