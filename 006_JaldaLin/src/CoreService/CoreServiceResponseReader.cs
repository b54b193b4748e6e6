/*
 * Reads the device's XML reply into numbered params and hands each one to the component that owns
 * it. ParseResponse turns each child of the root element into a name/value pair. ProcessParams
 * dispatches each pair by number to link and ack state on the service, firmware and battery
 * callbacks on the app controller, tap sync, file transfer, alarm status and the updater
 * components. ParseResponse_old makes the same pairs by string matching on a fixed XML layout. Box
 * info and link replies also trigger the auto beat enable when the radio link changes.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace JaldaLin
{
    public class ResponseParam
    {
        public int Name;

        public string Value;
    }

    public class CoreServiceResponseReader
    {
        private readonly CoreService _service;

        public CoreServiceResponseReader(CoreService service)
        {
            _service = service;
        }

        /// <summary>
        /// The Select is lazy, so tags are parsed only when ProcessParams enumerates the result.
        /// </summary>
        public IEnumerable<ResponseParam> ParseResponse(string xml)
        {
            var doc = new NanoXmlDocument(xml, true);

            return doc.Root.Children
                .Select(node => new ResponseParam
                {
                    Name = NanoXmlBase.ParseTag(node.Tag),
                    Value = node.Value
                });
        }

        /// <summary>
        /// Returns null for null input, for a reply not framed by the exact declaration and reply
        /// element, or when any element is malformed. For "&lt;?xml version=\"1.0\"
        /// ?&gt;\n&lt;reply&gt;\n&lt;s1&gt;5&lt;/s1&gt;\n&lt;/reply&gt;\n", the outer split gives
        /// the declaration, "reply", "s1&gt;5&lt;/s1" and "/reply&gt;\n", and only the pieces
        /// between the first two and the last are read.
        /// </summary>
        public IEnumerable<ResponseParam> ParseResponse_old(string xml)
        {
            if (xml == null)
            {
                return null;
            }

            bool probablyStringIsOk = xml.StartsWith("<?xml version=\"1.0\" ?>\n<reply>\n<") &&
                (xml.EndsWith(">\n</reply>\n") || xml.EndsWith(">\n</reply>"));

            if (probablyStringIsOk == false)
            {
                return null;
            }

            string[] xmlPieces = xml.Split(OUTER_SEPARATOR, System.StringSplitOptions.RemoveEmptyEntries);

            var result = new List<ResponseParam>();

            for (int i = 2; i < xmlPieces.Length - 1; i++)
            {
                // Splitting "s1>5</s1" on the inner separators gives s1, 5, s1, read as name 1 and
                // value 5; an empty element "s1></s1" gives two parts and the placeholder value.
                string[] firstLevel = xmlPieces[i].Split(INNER_SEPARATOR, System.StringSplitOptions.RemoveEmptyEntries);

                if (firstLevel.Length == 3 && firstLevel[0].CompareTo(firstLevel[2]) == 0)
                {
                    result.Add(new ResponseParam
                    {
                        Name = GetName(firstLevel[0]),
                        Value = firstLevel[1]
                    });
                }
                else if (firstLevel.Length == 2 && firstLevel[0].CompareTo(firstLevel[1]) == 0)
                {
                    result.Add(new ResponseParam
                    {
                        Name = GetName(firstLevel[0]),
                        Value = "empty value field"
                    });
                }
                else
                {
                    return null;
                }
            }

            return result;
        }

        /// <summary>
        /// Removes every "sh", or else every "s", not just the prefix, before parsing; a name that
        /// is still not a number breaks into the debugger and yields 0.
        /// </summary>
        private int GetName(string s)
        {
            if (s.StartsWith("sh"))
            {
                s = s.Replace("sh", "");
            }
            else if (s.StartsWith("s"))
            {
                s = s.Replace("s", "");
            }

            if (!int.TryParse(s, out int result))
            {
                Debugger.Break();
            }

            return result;
        }

        public void ProcessParams(IEnumerable<ResponseParam> parameters)
        {
            foreach (ResponseParam p in parameters)
            {
                ProcessParam(p.Name, p.Value);
            }
        }

        /// <summary>
        /// Each param is handled by the first matching branch; 613, 614 and 5011 have no early
        /// return, but no later branch matches them either.
        /// </summary>
        private void ProcessParam(int param, string value)
        {
            if (param == 613)
            {
                OnFileTransferStartReceived(value);
            }
            else if (param == 614)
            {
                OnFileTransferChunkReceived(value);
            }

            if (param == 127)
            {
                OnBoxInfoRetrieved(value);
                return;
            }

            if (param == 1002)
            {
                // The letter V is removed anywhere in the value, not only as a prefix.
                OnFirmwareVersionResponse(value.Replace("V", ""));
                return;
            }

            if (param == 1000)
            {
                OnLinkInfoRetrieved(value);
                return;
            }

            if (param == 2000)
            {
                OnStoppedRetrieved();
                return;
            }

            if (param == 1004)
            {
                OnBatteryInfoReceived(value);
                return;
            }

            if (param == 4004 || param == 4007 ||
                param == 4005 || param == 4006 || param == 4009 || param == 4009 || param == 4007)
            {
                OnBoxUpdaterDataReceived(param, value);
                return;
            }

            if (param == 3000 || param == 3001)
            {
                OnLightUpdateLegacyDataReceived(param, value);
                return;
            }

            if (param == 701 || param == 702 || param == 702)
            {
                OnLightUpdateDataReceived(param, value);
                return;
            }

            if (param == 697 || param == 698 || param == 698)
            {
                OnLayersBroadcastDataReceived(param, value);
                return;
            }

            if (param == 5011)
            {
                try
                {
                    // Any exception from parsing the alarm status is swallowed here.
                    OnUTCGetAlarmReceived(param, value);
                }
                catch (System.Exception)
                {
                    //do nothing
                }
            }

            if (param == 7004)
            {
                OnBeatChangedReceived(param, value);
                return;
            }

            if (param == 501)
            {
                OnAckReceived(value);
                return;
            }

            if (param == 1)
            {
                OnDmxAddressRetrieved(value);
                return;
            }
        }

        private static readonly string[] OUTER_SEPARATOR = new string[] { ">\n<" };
        private static readonly string[] INNER_SEPARATOR = new string[] { ">", "</" };

        /// <summary>
        /// Bit layout: bits 0-6 are the battery level, bit 7 charging, bits 8-9 the link, bit 10
        /// acks active, and bits 16 and up the detected tap interval. For 0x000305E4 this gives
        /// battery 100, charging, link 1, acks active and interval 3; a non-numeric value is
        /// ignored entirely.
        /// </summary>
        private void OnBoxInfoRetrieved(string paramValue)
        {
            if (!uint.TryParse(paramValue, out uint val))
            {
                return;
            }

            uint batteryValue = val & 0x007f;
            bool charging = (val & 0x0080) > 0;
            int link = ((int)(val & 0x300) >> 8);
            bool acksAreActive = (val & 0x400) > 0;
            int intensiveTapIntervalDetection = (int)(val >> 16);

            AppControllerService.OnBoxBatteryInfoReceived((int)batteryValue, charging);

            // Acks are requested only on the change from unavailable to active.
            if (_service.AcksAvailable == false && acksAreActive)
            {
                _service.AcksAvailable = true;
                _service.AckReceiver.RequestAcks();
            }

            _service.AcksAvailable = acksAreActive;

            RfLink link2 = RfLinkFactory.FromInt32(link);

            // The auto beat enable is sent only when the decoded link differs from the stored one.
            bool update = _service.Link != link2;

            _service.Link = link2;

            if (update)
            {
                SendAutoBeatEnable();
            }

            TapSyncHelper.SetSelmerelBoxDetectedInterval(intensiveTapIntervalDetection);
        }

        private void OnFirmwareVersionResponse(string versionString)
        {
            FirmwareVersion fwVersion = new FirmwareVersion(versionString);

            if (!fwVersion.Valid)
            {
                return;
            }

            AppControllerService.OnFirmwareVersionReceived(fwVersion.VersionNumber);
        }

        /// <summary>
        /// Returns without action when the link is unchanged; a change stores the new link and may
        /// send the auto beat enable.
        /// </summary>
        private void OnLinkInfoRetrieved(string statusString)
        {
            RfLink currentLink = RfLinkFactory.FromString(statusString);

            bool update = _service.Link == currentLink;

            _service.Link = currentLink;

            if (update == true)
            {
                return;
            }

            SendAutoBeatEnable();
        }

        /// <summary>
        /// Sent only when the current link counts as RF idle.
        /// </summary>
        private void SendAutoBeatEnable()
        {
            if (RfLinkFactory.IsRfIdle(_service.Link))
            {
                TapSyncHelper.SendAutoBeatEnable();
            }
        }

        /// <summary>
        /// A "Charging" reply reports level 0 with charging set; otherwise the percent sign is
        /// stripped, and an unparseable level also becomes 0.
        /// </summary>
        private void OnBatteryInfoReceived(string s)
        {
            bool charging = s.Contains("Charging");
            int batteryValue = 0;

            if (!charging)
            {
                s = s.Replace("%", "");
                int.TryParse(s, out batteryValue);
            }

            AppControllerService.OnBoxBatteryInfoReceived(batteryValue, charging);
        }

        private void OnStoppedRetrieved()
        {
            RfLink link = RfLinkFactory.FromString("STOPPED");

            _service.Link = link;
        }

        private void OnLightUpdateDataReceived(int param, string value)
        {
            _service.LightsUpdater.OnDataReceived(param, value);
        }

        private void OnLightUpdateLegacyDataReceived(int param, string value)
        {
            _service.LightsUpdaterLegacy.OnDataReceived(param, value);
        }

        private void OnBoxUpdaterDataReceived(int param, string value)
        {
            _service.PeripheralUploader.OnDataReceived(param, value);
        }

        private void OnLayersBroadcastDataReceived(int param, string value)
        {
            _service.LayersBroadcaster.OnDataReceived(param, value);
        }

        private void OnUTCGetAlarmReceived(int param, string value)
        {
            PowerSchemeHelper.ParseAlarmStatus(value);
        }

        private void OnBeatChangedReceived(int param, string value)
        {
            TapSyncHelper.SetSelmerelBoxDetectedIntervalFromString(value);
        }

        private void OnAckReceived(string ack)
        {
            _service.AckReceiver.ParseAck(ack);
        }

        /// <summary>
        /// A non-numeric value sets the DMX address to 0.
        /// </summary>
        private void OnDmxAddressRetrieved(string value)
        {
            int.TryParse(value, out int result);

            _service.DMXAddress = result;
        }

        private void OnFileTransferStartReceived(string value)
        {
            FileTransferAdapter.OnStartStopReceived(value);
        }

        private void OnFileTransferChunkReceived(string value)
        {
            FileTransferAdapter.OnChunkReceived(value);
        }
    }
}
