/*
 * Reads the query part of a URL into a list of blackout configurations. Parse first tries the
 * decoded query as a JSON array and falls back to ordinary query parameters only when that gives
 * null. On the fallback path, GetListParams turns each comma-separated parameter into a typed
 * list. ParseUrlConfigurations checks that the list lengths agree and zips the i-th entry of each
 * list into the i-th configuration.
 */
using System;
using System.Linq; 
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Web;
using System.Collections.Specialized;

namespace JaldaLin
{
    /// <summary>
    /// Every field is nullable, so anything absent from the JSON or the query stays null.
    /// </summary>
    public class BlackoutConfiguration
    {
        [JsonProperty("name")]
        public string Name {get;set;}
        [JsonProperty("addr")]
        public int? Address {get;set;}
        [JsonProperty("table")]
        public DmxTable? Table {get;set;}
        [JsonProperty("pixels")]
        public DmxPixels? Pixels {get;set;}
        [JsonProperty("strobe")]
        public DmxStrobe? Strobe {get;set;}
        [JsonProperty("failure")]
        public DmxFailure? Failure {get;set;}
        [JsonProperty("dimmer")]
        public DmxDimmerCurve? DimmerCurve {get;set;}
        [JsonProperty("acfailure")]
        public DmxAcFailure? AcFailure {get;set;}
        [JsonProperty("runtime")]
        public int? Runtime {get;set;}

        /// <summary>
        /// Everything after the last '?' is used, or the whole string if there is none, so both
        /// full URLs and bare queries are accepted.
        /// </summary>
        public static List<BlackoutConfiguration> Parse(string url)
        {
            var query = url.Split('?').Last();
            
            var configurations = ParseJsonConfigurations(query);
            return configurations != null ? configurations : ParseUrlConfigurations(query);
        }

        private static List<BlackoutConfiguration> ParseJsonConfigurations(string query)
        {
            List<BlackoutConfiguration> configurations = null;
            try 
            {
                // Any decode or deserialize failure is swallowed here, leaving null so that Parse
                // falls back to the query-parameter reader.
                configurations = JsonConvert.DeserializeObject<List<BlackoutConfiguration>>(HttpUtility.UrlDecode(query));
            }
            catch(Exception)
            {
            }
            return configurations;
        }

        private static List<BlackoutConfiguration> ParseUrlConfigurations(string query)
        {
            // NameValueCollection joins repeated keys with commas, so addr=1&addr=5 reads the same
            // as addr=1,5.
            NameValueCollection queryDictionary = HttpUtility.ParseQueryString(query);
            var addresses = queryDictionary["addr"];
            var tables = queryDictionary["table"];
            var pixels = queryDictionary["pixels"];
            var strobes = queryDictionary["strobe"];
            var failures = queryDictionary["failure"];
            var dimmer = queryDictionary["dimmer"];
            var acfailures = queryDictionary["acfailure"];
            var runtimes = queryDictionary["runtime"];
            var names = queryDictionary["name"];

            // A missing or empty key gives a null list, which is counted as size 0 below; only
            // addresses and runtimes get a validity check.
            List<int> addressesList = GetListParams<int>(addresses, x => DmxAddress.IsValid(x));
            List<DmxTable> tablesList = GetListParams<DmxTable>(tables);
            List<DmxPixels> pixelsList = GetListParams<DmxPixels>(pixels);
            List<DmxStrobe> strobesList = GetListParams<DmxStrobe>(strobes);
            List<DmxFailure> failuresList = GetListParams<DmxFailure>(failures);
            List<DmxDimmerCurve> dimmerList = GetListParams<DmxDimmerCurve>(dimmer);
            List<DmxAcFailure> acFailuresList = GetListParams<DmxAcFailure>(acfailures);
            List<int> runtimesList = GetListParams<int>(runtimes, x => JaldaLin.Runtime.IsValid(x));
            // Names stay raw strings because an identity parser replaces the default int.Parse.
            List<string> namesList = GetListParams<string>(names, null, x => x);

            var addressesArraySize = addressesList != null ? addressesList.Count() : 0;
            var tablesArraySize = tablesList != null ? tablesList.Count() : 0;
            var pixelsArraySize = pixelsList != null ? pixelsList.Count() : 0;
            var strobesArraySize = strobesList != null ? strobesList.Count() : 0;
            var failuresArraySize = failuresList != null ? failuresList.Count() : 0;
            var dimmerArraySize = dimmerList != null ? dimmerList.Count() : 0;
            var acFailuresArraySize = acFailuresList != null ? acFailuresList.Count() : 0;
            var durationsArraySize = runtimesList != null ? runtimesList.Count() : 0;            var namesArraySize = namesList != null ? namesList.Count() : 0;

            var parTotal = new int[]{addressesArraySize, tablesArraySize, pixelsArraySize, strobesArraySize, failuresArraySize, dimmerArraySize, acFailuresArraySize, durationsArraySize, namesArraySize};
            int parametersCount = parTotal.Max();
            // Each supplied list must match the longest, and absent lists (count 0) are allowed;
            // for example, addr=1,5&table=0,1 gives two configurations, while adding runtime=10
            // gives a count of 1 and throws.
            bool isParamArraysDimensionsConsistsnt = parTotal.All(x => x == parametersCount || x == 0);

            // A single configuration may omit addr, but more than one configuration requires it.
            if (parametersCount == 0 || !isParamArraysDimensionsConsistsnt || (parametersCount > 1 && addressesArraySize == 0))
                throw new Exception($"Parameters Count Exception:\naddresses: {addressesArraySize}\ntables: {tablesArraySize}\npixels: {pixelsArraySize}\nstrobs: {strobesArraySize}\nfailures: {failuresArraySize}\ndimmer: {dimmerArraySize}\nacFailures: {acFailuresArraySize}\nruntime: {durationsArraySize}\nname: {namesArraySize}");

            List<BlackoutConfiguration> configurationsList = new List<BlackoutConfiguration>();
            for(var i = 0; i < parametersCount; i++)
            {
                // Every non-null list has parametersCount entries, so index i is always in range;
                // fields with no list stay null.
                BlackoutConfiguration conf = new BlackoutConfiguration{
                    Address = addressesList?.ElementAtOrDefault(i),
                    Table = tablesList?.ElementAtOrDefault(i),
                    Pixels = pixelsList?.ElementAtOrDefault(i),
                    Strobe = strobesList?.ElementAtOrDefault(i),
                    Failure = failuresList?.ElementAtOrDefault(i),
                    DimmerCurve = dimmerList?.ElementAtOrDefault(i),
                    AcFailure = acFailuresList?.ElementAtOrDefault(i),
                    Runtime = runtimesList?.ElementAtOrDefault(i),
                    Name = namesList != null ? namesList.ElementAt(i) : null,
                };
                configurationsList.Add(conf);
            }
            return configurationsList;
        }

        /// <summary>
        /// Splits on commas, converts each piece with parseValue (int.Parse by default) and casts
        /// it to T; the predicate receives the value cast to int, and any int list is labelled
        /// "Address" in messages.
        /// </summary>
        private static List<T> GetListParams<T>(string parametersString, Func<int, bool> isValidPredicate = null, Func<string, object> parseValue = null)
        {
            if (string.IsNullOrEmpty(parametersString)) return null;
            parseValue = parseValue == null ? (rawValue => int.Parse(rawValue)) : parseValue;
            var list = new List<T>();
            var typeName = typeof(T) == typeof(int) ? "Address" : typeof(T).Name;
            
            try{
                // Select is lazy, so the pieces are parsed once during validation and again in
                // ToList, and both passes are inside the try.
                var parameters = parametersString.Split(',').Select(x => parseValue(x));
                if (isValidPredicate != null) {
                    foreach(var par in parameters) {
                        if (!isValidPredicate((int)par)) throw new Exception($"Invalid {typeName}");
                    }
                }
                list = parameters.Select(x => (T)x).ToList();
            } catch(Exception ex) {
                // Any parse, validation or cast failure is rethrown with the label and the raw
                // string, e.g. "Bad Address=1,x; " followed by the inner message.
                throw new Exception($"Bad {typeName}=" + parametersString + "; " + ex.Message);
            }
            return list;
        }
    }
}
