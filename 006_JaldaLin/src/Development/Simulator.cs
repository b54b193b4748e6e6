/*
 * Development helper that makes fake lights send acknowledgements into DataService. Lights added
 * from the action sheet are wrapped in SimulationItems. Once started, the timer works on one item
 * at a time, moving it through Initial, Ack_001, Ack_002, Ack_014 and All, and pushes the matching
 * ack on each tick. An item stays current while it still yields an ack, and the index moves on
 * only on a tick that yields none. Stop halts the timer but keeps the items.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace JaldaLin
{
    public class SimulationItem
    {
        public enum States
        {
            Initial,
            Ack_001,
            Ack_002,
            Ack_014,
            All
        }
        public States State;
        public LightEntity Light;
    }

    public static class Simulation
    {
        /// <summary>
        /// Counts lights created over the whole run, which keeps Uuid and name unique. The first
        /// light gets Uuid 1001 and the name sim_1.
        /// </summary>
        private static int _id;
        /// <summary>
        /// Position of the item the timer is working on. It is shared between ticks.
        /// </summary>
        private static int _index;
        private static List<SimulationItem> _items = new List<SimulationItem>();
        private static SelmerelTimer _timer = new SelmerelTimer(OnTimer, "Simulation");
        private static Random _random = new Random();

        public static void DisplayActions()
        {
            var builder = new ActionSheetBuilder();
            builder.AddCancel();
            builder.AddCommand("Start", Start);
            builder.AddCommand("Add Light", AddLight);
            builder.AddCommand("Add N Lights", AddLights);
            // Run and Start call the same method, so each tap restarts the timer and adds four
            // more lights.
            builder.AddCommand("Run", Start);
            builder.AddCommand("Stop", Stop);
            builder.Show();
        }

        private static void Start()
        {
            // The first tick comes after 1000 ms, then one every 250 ms.
            _timer.Change(1000, 250);

            AddLights();
        }

        private static void Stop()
        {
            _timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private static void AddLight()
        {
            AddLights(1);
        }

        private static void AddLights()
        {
            AddLights(4);
        }

        private static void AddLights(int count)
        {
            for (int i = 0; i < count; i++)
            {
                var light = CreateLight(i);
                var item = new SimulationItem()
                {
                    Light = light
                };

                _items.Add(item);
            }
        }

        public static LightEntity CreateLight(int i)
        {
            // The upper bound of Random.Next is exclusive, so battery is 10..99 and LED
            // temperature is 60..79.
            var light = new LightEntity
            {
                Uuid = 1000 + (++_id),
                ProdId = 45,
                HwRev = 1,
                Name = $"sim_{_id}",
                NameReceived = true,
                IsPoweredOn = true,
                IsCharging = true,
                BatteryLevel = _random.Next(10, 100),
                LedTemperature = _random.Next(60, 80)
            };

            return light;
        }

        private static void OnTimer(object state)
        {
            var count = _items.Count;
            // An index past the end, including when there are no items, is reset to 0 and the tick
            // does nothing else.
            if (_index >= count)
            {
                _index = 0;
                return;
            }

            var item = _items[_index];
            item.State = GetNextState(item);
            var ack = GetAck(item);
            if (ack != null)
            {
                // The index stays put, so the same item advances on the next tick. Example: one
                // item takes three ack ticks, then the All tick moves on.
                DataService.Instance.UpdateLightFromAck(item.Light.Uuid, 0.5, 0, ack);
            }
            else
            {
                // Reached for All, and on the next pass for All wrapping to Initial. So each item
                // sends its three acks on every other pass.
                _index++;
                if (_index == count)
                {
                    _index = 0;
                }
            }
        }

        private static SimulationItem.States GetNextState(SimulationItem item)
        {
            var state = item.State;
            switch (state)
            {
                case SimulationItem.States.Initial:
                    return SimulationItem.States.Ack_001;
                case SimulationItem.States.Ack_001:
                    return SimulationItem.States.Ack_002;
                case SimulationItem.States.Ack_002:
                    return SimulationItem.States.Ack_014;
                case SimulationItem.States.Ack_014:
                    return SimulationItem.States.All;
            }

            // All, and any other state, falls back to Initial, which restarts the sequence.
            return SimulationItem.States.Initial;
        }

        private static AckPayload GetAck(SimulationItem item)
        {
            switch (item.State)
            {
                case SimulationItem.States.Ack_001:
                    return Create_ACK_GENERAL_INFO_001(item.Light);
                case SimulationItem.States.Ack_002:
                    return Create_ACK_LIGHT_NAME_002(item.Light);
                case SimulationItem.States.Ack_014:
                    return Create_ACK_LIGHT_NAME_014(item.Light);
            }
            // Initial and All yield null, which is what makes OnTimer move to the next item.
            return null;
        }

        private static AckPayload Create_ACK_GENERAL_INFO_001(ILight light)
        {
            // Every simulated light reports the same release firmware, 5.10.16.
            var firmwareVersion = new FirmwareVersion(5, 10, 16, VersionType.Release);

            var ack = new ACK_GENERAL_INFO_001();
            ack.ProdId = light.ProdId;
            ack.HwRev = light.HwRev;
            ack.IsPoweredOn = light.IsPoweredOn;
            ack.BatteryLevel = light.BatteryLevel;
            ack.IsCharging = light.IsCharging;
            ack.FirmwareVersionBuildNumber = firmwareVersion.VersionNumber;
            return ack;
        }

        private static AckPayload Create_ACK_LIGHT_NAME_002(ILight light)
        {
            var ack = new ACK_LIGHT_NAME_002();
            ack.Name = light.Name;
            ack.NameIsLocked = light.NameIsLocked;
            return ack;
        }

        private static AckPayload Create_ACK_LIGHT_NAME_014(LightEntity light)
        {
            var ack = new ACK_MORE_INFO_014();
            ack.LedTemperature = light.LedTemperature;
            ack.TurnBy180 = true;
            return ack;
        }
    }
}
