using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace WOK.Data
{
    /// <summary>
    /// The country list shipped with the app (CountryCodes.json: name and dialing code pairs), in
    /// the order the dropdowns show it. Phone numbers are kept as dialing code and local number.
    /// </summary>
    public static class CountryCodeExtenstion
    {
        static List<CountryCode> countryCodes;

        static List<CountryCode> CountryCodes
        {
            get
            {
                if (countryCodes == null)
                {
                    using (Stream stream = typeof(CountryCode).Assembly.GetManifestResourceStream("WOK.Data.CountryCodes.json"))
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        countryCodes = JsonConvert.DeserializeObject<List<string[]>>(reader.ReadToEnd())
                            .Select(pair => new CountryCode { Name = pair[0], DialingCode = pair[1] }).ToList();
                    }
                }
                return countryCodes;
            }
        }

        public static void PopulateCountryCodes(Action<List<CountryCode>> OnSuccess, Action<string> OnFailed)
        {
            List<CountryCode> list;
            try
            {
                list = CountryCodes;
            }
            catch (Exception e)
            {
                OnFailed?.Invoke(e.Message);
                return;
            }
            OnSuccess?.Invoke(list);
        }

        /// <summary>The dialing code at a list index, e.g. "+44"; empty outside the list.</summary>
        public static string GetCountryCode(int index)
        {
            return index >= 0 && index < CountryCodes.Count ? CountryCodes[index].DialingCode : "";
        }

        /// <summary>The first index with this dialing code, or 0 when none has it.</summary>
        public static int GetCountryIndex(string code)
        {
            return Math.Max(0, CountryCodes.FindIndex(c => c.DialingCode == code));
        }

        /// <summary>
        /// Splits a number at the longest dialing code it starts with: "+447700900123" gives
        /// ["+44", "7700900123"]; a number with no known code gives ["", number].
        /// </summary>
        public static string[] SplitPhoneNumber(string phoneNumber)
        {
            string code = CountryCodes.Select(c => c.DialingCode)
                .Where(c => phoneNumber.StartsWith(c, StringComparison.Ordinal))
                .OrderByDescending(c => c.Length).FirstOrDefault() ?? "";
            return new[] { code, phoneNumber.Substring(code.Length) };
        }
    }
}
