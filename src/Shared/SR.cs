/*
 * Looks up localized strings and objects by name from the assembly's embedded resources, through
 * one lazily created instance that owns a ResourceManager for each configured base name. Unless
 * the uncustomized overloads are used, string lookups first ask the shared
 * GrammarResourceCustomizer. They then search the managers in order and finally apply composite
 * formatting when arguments are given. Every public overload funnels into GetStringHelper or the
 * private instance lookups.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Infragistics.Shared
{
    #region SR Class

    internal sealed class SR
    {
        #region Fields
        /// <summary>
        /// The single instance; GetLoader creates it on first use and never replaces it.
        /// </summary>
        private static SR loader;
        private ResourceManager[] resources;
        #endregion //Fields

        #region Constructor
        private SR()
        {
            string resourceNames = "Infragistics.SyntaxParsing.strings";
            // The base-name list is semicolon separated, so several resource files can be chained;
            // empty entries, such as one after a trailing semicolon, are skipped by both loops
            // below.
            string[] names = resourceNames.Split(new char[] { ';' });

            // Counting first sizes the array exactly, so every slot holds a manager.
            int count = 0;
            foreach (string name in names)
            {
                if (name != null && name.Length > 0)
                    count++;
            }

            this.resources = new ResourceManager[count];

            Assembly assembly = this.GetType().Assembly;
            int index = 0;
            foreach (string name in names)
            {
                if (name != null && name.Length > 0)
                    this.resources[index++] = new ResourceManager(name, assembly);
            }
        }
        #endregion //Constructor

        #region GetLoader
        private static SR GetLoader()
        {
            if (loader == null)
            {
                // The second null test stops two threads that both passed the first test from
                // building two instances.
                lock (typeof(SR))
                {
                    if (loader == null)
                        loader = new SR();
                }
            }

            return loader;
        }
        #endregion //GetLoader

        #region GetString

        public static string GetString(string name)
        {
            return GetString((CultureInfo)null, name);
        }

        public static string GetString(string name, params object[] args)
        {
            return GetString((CultureInfo)null, name, args);
        }

        public static string GetString(CultureInfo culture, string name)
        {
            return GetString(culture, name, (object[])null);
        }

        public static string GetString(CultureInfo culture, string name, params object[] args)
        {
            return GetStringHelper(true, culture, name, args);
        }

        /// <summary>
        /// Returns the customized text when allowed and set, else the resource text, else an empty
        /// string, so a missing name never yields null.
        /// </summary>
        private static string GetStringHelper(bool allowCustomizedStrings, CultureInfo culture, string name, params object[] args)
        {
            string text = null;

            // The customizer takes no culture, so a customized string overrides the resource for
            // every culture.
            if (allowCustomizedStrings)
                text = ResourceCustomizerLocator.Customizer.GetCustomizedString(name);

            if (text == null)
            {
                SR sr = GetLoader();
                if (sr == null)
                    return string.Empty;

                // With a null culture, ResourceManager uses the current UI culture.
                text = sr.GetString(name, culture);
                if (text == null)
                    text = string.Empty;
            }

            // Formatting needs arguments and text longer than two characters; "{0}", at three
            // characters, is the shortest text that can hold a placeholder.
            if (args != null && args.Length > 0 && text.Length > 2)
            {
                // A format error, such as a placeholder index beyond the arguments, is swallowed
                // and the unformatted text is returned.
                try
                {
                    text = string.Format((IFormatProvider)null, text, args);
                }
                catch
                {
                }
            }

            return text;
        }

        private string GetString(string name, CultureInfo culture)
        {
            foreach (ResourceManager manager in this.resources)
            {
                string value = manager.GetString(name, culture);
                if (value != null)
                    return value;
            }

            return null;
        }

        #endregion //GetString

        #region GetUncustomizedString

        /// <summary>
        /// Same lookup as GetString but without the customizer, giving the text as stored in the
        /// resources.
        /// </summary>
        public static string GetUncustomizedString(string name)
        {
            return GetUncustomizedString((CultureInfo)null, name);
        }

        public static string GetUncustomizedString(string name, params object[] args)
        {
            return GetUncustomizedString((CultureInfo)null, name, args);
        }

        public static string GetUncustomizedString(CultureInfo culture, string name)
        {
            return GetUncustomizedString(culture, name, (object[])null);
        }

        public static string GetUncustomizedString(CultureInfo culture, string name, params object[] args)
        {
            return GetStringHelper(false, culture, name, args);
        }

        #endregion //GetUncustomizedString

        #region GetObject

        public static object GetObject(string name)
        {
            return GetObject((CultureInfo)null, name);
        }

        public static object GetObject(CultureInfo culture, string name)
        {
            SR sr = GetLoader();
            if (sr == null)
                return null;

            return sr.GetObject(name, culture);
        }

        /// <summary>
        /// Object lookups never consult the customizer, which holds only strings.
        /// </summary>
        private object GetObject(string name, CultureInfo culture)
        {
            foreach (ResourceManager manager in this.resources)
            {
                object value = manager.GetObject(name, culture);
                if (value != null)
                    return value;
            }

            return null;
        }

        #endregion //GetObject
    }
    #endregion //SR Class
}
