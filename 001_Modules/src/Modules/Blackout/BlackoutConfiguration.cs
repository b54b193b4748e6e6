/*
 * Turns an incoming link query into one configuration per light. Parse first URL-decodes the query
 * and tries to read it as a JSON array whose keys come from the JsonProperty names. If that yields
 * nothing, it reads the query as key lists: each key holds comma-separated values, and the values
 * at position i across all keys form configuration i. The key-list path throws on malformed or
 * mismatched input, which ProcessBlackoutUrl turns into an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace JaldaLin
{
    public class BlackoutConfiguration
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("addr")]
        public int? Address { get; set; }
        [JsonProperty("table")]
        public DmxTable? Table { get; set; }
        [JsonProperty("pixels")]
        public DmxPixels? Pixels { get; set; }
        [JsonProperty("strobe")]
        public DmxStrobe? Strobe { get; set; }
        [JsonProperty("failure")]
        public DmxFailure? Failure { get; set; }
        [JsonProperty("dimmer")]
        public DmxDimmerCurve? DimmerCurve { get; set; }
        [JsonProperty("acfailure")]
        public DmxAcFailure? AcFailure { get; set; }
        [JsonProperty("runtime")]
        public int? Runtime { get; set; }

        public static List<BlackoutConfiguration> Parse(string query)
        {
            // A null from the JSON attempt, whether from a parse error or a literal null, falls
            // through to the key-list parser.
            return ParseJsonConfigurations(query) ?? ParseUrlConfigurations(query);
        }

        private static List<BlackoutConfiguration> ParseJsonConfigurations(string query)
        {
            List<BlackoutConfiguration> configuration = null;

            try
            {
                configuration = JsonConvert.DeserializeObject<List<BlackoutConfiguration>>(System.Web.HttpUtility.UrlDecode(query));
            }
            catch (Exception) { }

            return configuration;
        }

        private static List<BlackoutConfiguration> ParseUrlConfigurations(string query)
        {
            var parser = System.Web.HttpUtility.ParseQueryString(query);

            var addressesParam = parser["addr"];
            var tablesParam = parser["table"];
            var pixelsParam = parser["pixels"];
            var strobsParam = parser["strobe"];
            var failuresParam = parser["failure"];
            var dimmerParam = parser["dimmer"];
            var acFailuresParam = parser["acfailure"];
            var runtimeParam = parser["runtime"];
            var nameParam = parser["name"];

            // Addresses and runtimes are checked against their own validity rules; enum lists
            // accept any integer, and names are kept as raw strings.
            var addresses   = GetListParams<int>(addressesParam, DmxAddress.IsValid);
            var tables      = GetListParams<DmxTable>(tablesParam);
            var pixels      = GetListParams<DmxPixels>(pixelsParam);
            var strobs      = GetListParams<DmxStrobe>(strobsParam);
            var failures    = GetListParams<DmxFailure>(failuresParam);
            var dimmer      = GetListParams<DmxDimmerCurve>(dimmerParam);
            var acFailures  = GetListParams<DmxAcFailure>(acFailuresParam);
            var runtime     = GetListParams<int>(runtimeParam, JaldaLin.Runtime.IsValid);
            var name        = GetListParams<string>(nameParam, null, x => x);

            var countAddresses  = (addresses  != null) ? addresses.Count()   : 0;
            var countTables     = (tables     != null) ? tables.Count()      : 0;
            var countPixels     = (pixels     != null) ? pixels.Count()      : 0;
            var countStrobs     = (strobs     != null) ? strobs.Count()      : 0;
            var countFailures   = (failures   != null) ? failures.Count()    : 0;
            var countDimmers    = (dimmer     != null) ? dimmer.Count()      : 0;
            var countAcFailures = (acFailures != null) ? acFailures.Count()  : 0;
            var countRuntime    = (runtime    != null) ? runtime.Count()     : 0;
            var countName = (name != null) ? name.Count() : 0;
            // Each list must have either the largest count or no values at all. For example,
            // addr=1,2&table=10,11 gives counts of 2 and 2, which makes two configurations, while
            // addr=1,2&table=10 gives counts of 2 and 1 and throws.
            var parametersCount = new[] { countAddresses, countTables, countPixels, countStrobs, countFailures, countDimmers, countAcFailures, countRuntime, countName }.Max();
            var isValidCount    = new[] { countAddresses, countTables, countPixels, countStrobs, countFailures, countDimmers, countAcFailures, countRuntime, countName }.All(x => x == parametersCount || x == 0);

            // Two more cases are rejected: a query with no values, and more than one light without
            // addresses. A single light may leave out its address.
            if (parametersCount == 0 || !isValidCount || (parametersCount > 1 && countAddresses == 0))
            {
                throw new Exception($"Parameters Count Exception:\naddresses: {countAddresses}\ntables: {countTables}\npixels: {countPixels}\nstrobs: {countStrobs}\nfailures: {countFailures}\ndimmer: {countDimmers}\nacFailures: {countAcFailures}\nruntime: {countRuntime}\nname: {countName}");
            }

            var configuration = new List<BlackoutConfiguration>();
            for (var i = 0; i < parametersCount; ++i)
            {
                // A missing key leaves its property null. A list that is present always has
                // parametersCount entries, so ElementAt on the names cannot run out of range.
                var result = new BlackoutConfiguration
                {
                    Address     = addresses?.ElementAtOrDefault(i),
                    Table       = tables?.ElementAtOrDefault(i),
                    Pixels      = pixels?.ElementAtOrDefault(i),
                    Strobe      = strobs?.ElementAtOrDefault(i),
                    Failure     = failures?.ElementAtOrDefault(i),
                    DimmerCurve = dimmer?.ElementAtOrDefault(i),
                    AcFailure   = acFailures?.ElementAtOrDefault(i),
                    Runtime     = runtime?.ElementAtOrDefault(i),
                    Name        = name?.ElementAt(i),
                };
                configuration.Add(result);
            }

            return configuration;
        }

        private static List<T> GetListParams<T>(string parametersString, Func<int, bool> isValidPredicate = null, Func<string, object> parseValue = null)
        {
            // A missing or empty key returns null, which the caller counts as zero values.
            if (string.IsNullOrEmpty(parametersString)) { return null; }

            if (parseValue == null)
            {
                // The default parser reads integers; for enum types the boxed int is cast to the
                // enum below, so any integer is accepted.
                parseValue = rawValue => int.Parse(rawValue);
            }

            var result = new List<T>();
            var valueTypeName = (typeof(T) == typeof(int)) ? "Address" : typeof(T).Name;
            try
            {
                // The Select is lazy and is enumerated twice, once by the validation loop and once
                // by ToList, so parsing runs inside the try both times; an empty item, such as the
                // middle one in 1,,2, makes int.Parse throw.
                var parameters = parametersString.Split(',').Select(x => parseValue(x));
                if (isValidPredicate != null)
                {
                    foreach (var param in parameters)
                    { 
                        // The predicate receives each value as an int, so it is passed only for
                        // int lists.
                        if(!isValidPredicate((int)param))
                        {
                            throw new Exception($"Invalid {valueTypeName}");
                        }
                    }
                }
                
                result = parameters.Select(x => (T)x).ToList();
            }
            catch (Exception e)
            {
                // Every failure, whether a parse error or a failed validity check, is rethrown
                // with the type name and the raw string, for example "Bad DmxTable=10,x".
                throw new Exception($"Bad {valueTypeName}={parametersString}; {e.Message}");
            }

            return result;
        }
    }
}
