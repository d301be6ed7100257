// Stand-in for I2 Localization's LocalizationManager: translations come from the language source shipped as data,
// StreamingAssets/I2Languages.csv (header `Key,English[,other languages...]`, one term a row, RFC-4180 quoting);
// the first language column is used. Parameters replace {0}, {1}, {2} in the translation.
// A term missing from the source translates to the term itself.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static LanguageSourceData source;

        public static LanguageSourceData Source
        {
            get
            {
                if (source == null)
                {
                    source = new LanguageSourceData();
                    string path = Path.Combine(Application.streamingAssetsPath, "I2Languages.csv");
                    if (File.Exists(path)) source.Import_CSV(File.ReadAllText(path));
                    else Debug.LogWarning("I2 Localization: no language source at " + path);
                }
                return source;
            }
            set { source = value; }
        }

        /// <summary>
        /// Only Term and overrideLanguage are used here; the RTL arguments, applyParameters and
        /// localParametersRoot are ignored, while I2 Localization uses them to fix right-to-left
        /// text and apply parameters. Without overrideLanguage this stub takes the source's first
        /// language, while I2 uses the current language.
        /// </summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            if (Term == null) return null;
            return Source.GetTranslation(Term, overrideLanguage) ?? Term;
        }

        public static string GetTranslation(string Term, string param0, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            return ApplyParams(GetTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage), param0);
        }

        public static string GetTranslation(string Term, string param0, string param1, bool FixForRTL = true, int maxLineLengthForRTL = 0,
            bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            return ApplyParams(GetTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage), param0, param1);
        }

        public static string GetTranslation(string Term, string param0, string param1, string param2, bool FixForRTL = true, int maxLineLengthForRTL = 0,
            bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            return ApplyParams(GetTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage), param0, param1, param2);
        }

        private static string ApplyParams(string text, params string[] args)
        {
            if (text == null) return null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] != null) text = text.Replace("{" + i + "}", args[i]);
            }
            return text;
        }
    }

    // A language source: the languages and, for each term, its translation in each language.
    public class LanguageSourceData
    {
        public List<string> mLanguages = new List<string>();
        private readonly Dictionary<string, string[]> terms = new Dictionary<string, string[]>();

        public void Import_CSV(string csv)
        {
            List<List<string>> rows = ParseCsv(csv);
            if (rows.Count == 0) return;
            mLanguages = rows[0].GetRange(1, rows[0].Count - 1);
            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
                terms[row[0]] = row.GetRange(1, row.Count - 1).ToArray();
            }
        }

        // The translation of a term in a language (default: the first one), or null when the source lacks it.
        public string GetTranslation(string term, string language = null)
        {
            if (!terms.TryGetValue(term, out string[] translations)) return null;
            int index = language == null ? 0 : mLanguages.IndexOf(language);
            if (index < 0 || index >= translations.Length) return null;
            return translations[index];
        }

        public bool ContainsTerm(string term) => terms.ContainsKey(term);

        private static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new System.Text.StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(field.ToString()); field.Clear();
                    rows.Add(row); row = new List<string>();
                }
                else field.Append(c);
            }
            if (field.Length > 0 || row.Count > 0) { row.Add(field.ToString()); rows.Add(row); }
            return rows;
        }
    }
}
