/*
 * Reads a whole INI file into an in-memory map of sections to key/value pairs, serves and changes
 * values there, and writes the map back in one go with Save. Comment and blank lines become
 * placeholder entries whose keys start with ';', so they keep their place when saved. The file is
 * read only by Load, which the constructor calls when the file exists, and written only by Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GameLauncher.Common
{
    /**
	 * Ini File parser & writer
	 * 
	 * Comment and blank lines are kept when reading and written back when saving.
	 * 
	 */
    public class Ini
    {
        /// <summary>
        /// Maps section to key to value, and section names are matched case-insensitively. Keys
        /// before the first header live in the "" section, which comes first, as Save writes it
        /// without a header.
        /// </summary>
        private string file;
        private Dictionary<string, Dictionary<string, string>> ini
            = new Dictionary<string, Dictionary<string, string>>(StringComparer.InvariantCultureIgnoreCase)
            { [""] = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase) };

        public Ini(string file)
        {
            this.file = file;
            // A missing file leaves only the empty unnamed section; Save will create the file.
            if (!File.Exists(file)) return;

            Load();
        }


        public void Load()
        {
            string read = File.ReadAllText(this.file);

            Dictionary<string, string> section = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            ini[""] = section;
            // Splitting on "\n" and trimming each line also drops a trailing "\r". A blank line of
            // a CRLF file therefore survives as an empty string and is kept as a blank
            // placeholder.
            foreach (var line in read
                .Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select((t, i) => new { idx = i, text = t.Trim() })
                )
            {
                var key = line.text;
                if (key.StartsWith(";") || string.IsNullOrWhiteSpace(key))
                    section.Add(";" + line.idx.ToString(), key);
                else if (key.StartsWith("[") && key.EndsWith("]"))
                {
                    section = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                    // A repeated header replaces the earlier section, so the earlier section's
                    // entries are dropped.
                    ini[key.Substring(1, key.Length - 2).Trim()] = section;
                }
                else
                {
                    // Splits at the first '=', so "a = b=c" gives key "a" and value "b=c". A line
                    // without '=' becomes a key with an empty value, and a repeated key keeps its
                    // last value.
                    int split_at = key.IndexOf("=");
                    if (split_at == -1)
                        section[key] = "";
                    else
                        section[key.Substring(0, split_at).Trim()] = key.Substring(split_at + 1).Trim();
                }
            }
        }

        public string GetValue(string key)
        {
            return GetValue(key, "", "");
        }

        public string GetValue(string key, string section)
        {
            return GetValue(key, section, "");
        }

        public string GetValue(string key, string section, string default_)
        {
            if (!ini.ContainsKey(section)) return default_;
            if (!ini[section].ContainsKey(key)) return default_;
            return ini[section][key];
        }


        public void Save()
        {
            StringBuilder writer = new StringBuilder();
            foreach (var section in ini)
            {
                if (section.Key != "")
                {
                    writer.AppendFormat("[{0}]", section.Key);
                    writer.AppendLine();
                }

                foreach (var kv in section.Value)
                {
                    // Placeholder entries write only their stored line, never the key.
                    if (kv.Key.StartsWith(";"))
                    {
                        writer.Append(kv.Value); // comment line
                        writer.AppendLine();
                    }
                    else
                    {
                        writer.AppendFormat("{0}={1}", kv.Key, kv.Value);
                        writer.AppendLine();
                    }
                }

                // Ends each section with a blank line unless the text is empty or already ends
                // with one.
                if (!endWithCRLF(writer))
                    writer.AppendLine();

            }
            File.WriteAllText(this.file, writer.ToString());
        }

        private bool endWithCRLF(StringBuilder sb)
        {
            // Checks for an empty builder or a trailing empty line. "k=v\r\n" ends in "=v\r\n", so
            // the result is false and a line break is added, while "k=v\r\n\r\n" gives true.
            if (sb.Length < 2)
                return sb.Length == 0;
            if (sb.Length < 4)
                return (sb[sb.Length - 2] == '\r') && (sb[sb.Length - 1] == '\n');
            else
                return (sb[sb.Length - 4] == '\r') && (sb[sb.Length - 3] == '\n') && (sb[sb.Length - 2] == '\r') && (sb[sb.Length - 1] == '\n');
        }

        public void WriteValue(string key, string value)
        {
            WriteValue(key, "", value);
        }

        public void WriteValue(string key, string section, string value)
        {
            Dictionary<string, string> section_;
            if (!ini.ContainsKey(section))
            {
                section_ = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                ini.Add(section, section_);
            }
            else
            {
                section_ = ini[section];
            }

            section_[key] = value;
        }

        public string[] GetKeys(string section)
        {
            // Placeholder ';' keys of comment and blank lines are included.
            if (!ini.ContainsKey(section)) return new string[] { };

            return ini[section].Keys.ToArray();
        }

        public string[] GetSections()
        {
            return ini.Keys
                .Where(t => t != "")
                .ToArray();
        }

    }
}
