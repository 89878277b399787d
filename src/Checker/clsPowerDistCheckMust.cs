/*
 * Computes, bottom-up over a tree of check objects, the minimum input current and voltage that
 * each device and each feeding cable needs, and stores them on the objects' DeviceData and
 * CableData. Initialize takes the root and the environment temperature, and CheckIt then walks the
 * tree once. A node's subtree is finished before its feeding cable is sized, and all child cables
 * are sized before the node's own device. The order matters because a device sums its children's
 * cable currents and takes the highest voltage any of them asks for. Every computed Must value is
 * also copied into the matching Is value as a starting point.
 */
using System;
using SegPlan.Data;

namespace SegPlan.Checker
{
    #region Checker for Power Distribution
    /// <summary>
    /// Its only effect is the power data it writes onto the tree: CheckIt never reports anything
    /// but success, and Description and RtfReport both return null.
    /// </summary>
    public sealed class clsPowerDistCheckMust : ICheckerClass
    {
        /// <summary>
        /// Converts amperes to milliamperes for the verbose texts, e.g. 0.02 A becomes 20 mA.
        /// </summary>
        private const double c_Scale1000 = 1000.0d;
        /// <summary>
        /// Three fixed decimals in every verbose number, so 20 mA prints as 20.000, with the
        /// current culture's decimal separator.
        /// </summary>
        private const string c_Format = "0.000";

        #region ICheckerClass Member

        public bool ContinueAfterFail
        {
            get { return false; }
        }

        private clsCheckObj _root = null;
        /// <summary>
        /// Cable resistance is evaluated at this temperature; 20 is kept when the project has no
        /// EnvironmentTemperature parameter, or has one that is not a clsParamDouble.
        /// </summary>
        private double _temperature = 20.0d;
        /// <summary>
        /// Keeps its default value until CheckIt runs.
        /// </summary>
        private enumCheckerResult _chkResult;

        /// <summary>
        /// Must run before CheckIt, which leaves the tree untouched when no root was stored.
        /// </summary>
        public void Initialize(clsCheckerData CheckerData)
        {
            _root = CheckerData.RootObject;
            clsParamDouble envTemp = CheckerData.ProjectParams["EnvironmentTemperature"] as clsParamDouble;
            if(envTemp != null)
            {
                _temperature = envTemp.ValueScaled;
            }
        }

        public string Description
        {
            get { return null; }
        }

        public enumCheckerResult Result
        {
            get { return _chkResult; }
        }

        public enumCheckerResult CheckIt()
        {
            // The root is cleared after the walk, so a second CheckIt without a new Initialize
            // leaves the stored results alone and still returns success.
            if (_root != null)
            {
                doCalculatePowerDistMust(_root);
                _root = null;
            }

            // Success is returned unconditionally; no computed value is compared against a limit
            // here.
            _chkResult = enumCheckerResult.crSuccess;
            return _chkResult;
        }

        public string RtfReport
        {
            get { return null; }
        }

        #endregion
        /// <summary>
        /// determine the ot minimum Power value for each element of the structure starting from the bottom 
        /// </summary>
        /// <param name="obj"></param>
        private void doCalculatePowerDistMust(clsCheckObj obj)
        {
            // Post-order recursion: each child's subtree and device are computed first, because
            // doCalculateCableMust reads the child's DeviceData, which only doCalculateDeviceMust
            // creates. Spurs and outs are walked the same way here; the difference lies in how the
            // parent device combines them.
            foreach (clsCheckObj spurObj in obj.Spurs)
            {
                doCalculatePowerDistMust(spurObj);
                doCalculateCableMust(spurObj);
            }

            foreach (clsCheckObj outObj in obj.Outs)
            {
                doCalculatePowerDistMust(outObj);
                doCalculateCableMust(outObj);
            }

            // Runs last so every child cable already has CableData to read. The root only gets
            // this device step; no cable is sized for it.
            doCalculateDeviceMust(obj);
        }

        /// <summary>
        /// determine the minimum cable power value
        /// </summary>
        /// <param name="obj"></param>
        private void doCalculateCableMust(clsCheckObj obj)
        {

            // Resistance of the cable that feeds this object, taken at the environment
            // temperature; the verbose text labels it Ohm.
            double rOhm = obj.Cable.ResistanceValue(_temperature);
            clsPowerDistributionCableData cableData = obj.CableData;
            // The child's device data must already exist; the recursion ensures this because the
            // device step for the same object runs before this method.
            clsPowerDistributionData deviceData = obj.DeviceData;

            // Existing CableData is reused and overwritten, so a rerun replaces the old values.
            if (cableData == null)
            {
                cableData = new clsPowerDistributionCableData();
                obj.CableData = cableData;
            }

            cableData.InputCurrentMust = deviceData.InputCurrentMust;
            // Ohm's law: the cable's input must cover the device's minimum plus the drop over the
            // cable. Example: 10 Ohm, 0.02 A and 9 V at the device give 10*0.02 + 9 = 9.2 V.
            cableData.InputVoltageMust = rOhm * deviceData.InputCurrentMust + deviceData.InputVoltageMust;
            cableData.SeriesResistance = rOhm;

            // Do not supply with half current if the redundance is a device requirement
            if (obj.Device.Type == enumDeviceType.dtMaster && ((clsDevMaster)obj.Device).RedundantConnectionFlag)
            {
                // Only SeriesResistance is halved, e.g. 10 to 5; InputVoltageMust was already
                // computed from the full rOhm above. The cast relies on every dtMaster device
                // being a clsDevMaster.
                cableData.SeriesResistance = cableData.SeriesResistance / 2.0;
            }

            // VerboseTextMust is only written in verbose mode; otherwise any earlier text on the
            // object stays as it was.
            if (clsGlobals.VerboseMode)
            {
                cableData.VerboseTextMust = "  Current: " + (cableData.InputCurrentMust * c_Scale1000).ToString(c_Format) + "mA\r\n";
                cableData.VerboseTextMust = cableData.VerboseTextMust + "  Resistance: " + rOhm.ToString(c_Format) + "Ohm\r\n";
                cableData.VerboseTextMust = cableData.VerboseTextMust + "  Input Voltage: " + cableData.InputVoltageMust.ToString(c_Format) + "V = " + rOhm.ToString(c_Format) + "Ohm*" + (cableData.InputCurrentMust * c_Scale1000).ToString(c_Format) + "mA + " +
                    deviceData.InputVoltageMust.ToString(c_Format) + "V\r\n";
            }
            // The Is values start out equal to the Must values.
            cableData.InputCurrentIs = cableData.InputCurrentMust;
            cableData.InputVoltageIs = cableData.InputVoltageMust;

        }

        /// <summary>
        /// determine the minimum device power value
        /// </summary>
        /// <param name="obj"></param>
        private static void doCalculateDeviceMust(clsCheckObj obj)
        {
            // The spur and trunk accumulators start at zero, so a device with no children gets 0 A
            // and 0 V from them and falls back on its own minimums.
            double spurCurrentSum = 0.0;
            double MaxSpurVoltage = 0.0;
            double MaxTrunkVoltage = 0.0;
            double ouputvoltage = 0.0;
            double outputcurrent = 0.0;
            // Reuses the object's existing data when present; a new instance is attached to the
            // object at the end of the method.
            clsPowerDistributionData deviceData = obj.DeviceData ?? new clsPowerDistributionData();


            // Outs continue the trunk: their currents add up and the highest required voltage
            // wins, while outs without CableData are skipped. Example: outs asking 12.1 V at 40 mA
            // and 11.8 V at 60 mA give 12.1 V and 100 mA.
            foreach (clsCheckObj outobj in obj.Outs)
            {
                if (outobj.CableData != null)
                {
                    MaxTrunkVoltage = Math.Max(outobj.CableData.InputVoltageMust, MaxTrunkVoltage);
                    outputcurrent += outobj.CableData.InputCurrentMust;
                }
            }

            // Each device type sets its Must values differently; dtSimpleDevice, and any type
            // without a case, keep whatever the data already held.
            switch (obj.Device.Type)
            {
                case ((enumDeviceType.dtMaster)):
                    clsDevMaster devMaster = obj.Device as clsDevMaster;
                    // A master takes its needs from its own ratings only; the trunk sums collected
                    // above are not used.
                    deviceData.InputVoltageMust = devMaster.MinInputVoltageValue;
                    deviceData.InputCurrentMust = devMaster.InputCurrentValue;
                    if (clsGlobals.VerboseMode)
                    {
                        deviceData.VerboseTextMust = "  Input Current: " + (deviceData.InputCurrentMust * c_Scale1000).ToString(c_Format) + "mA\r\n";
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Input Voltage: " + deviceData.InputVoltageMust.ToString(c_Format) + "V\r\n";
                    }
                    break;
                case ((enumDeviceType.dtPowerSupply)):
                    clsDevPowerSupply devPowerSupply = obj.Device as clsDevPowerSupply;
                    // A power supply passes the whole trunk load through: its current is the sum
                    // over the outs and its voltage the highest any out asks for. Series
                    // resistance and voltage drop are stored but not added into the voltage here.
                    deviceData.InputCurrentMust = outputcurrent;
                    ouputvoltage = MaxTrunkVoltage;
                    deviceData.InputVoltageMust = ouputvoltage;
                    deviceData.SeriesResistance = devPowerSupply.SeriesResistanceValue;
                    deviceData.VoltageDrop = devPowerSupply.VoltageDropValue;
                    if (clsGlobals.VerboseMode)
                    {
                        deviceData.VerboseTextMust = "  Output Current: " + (deviceData.InputCurrentMust * c_Scale1000).ToString(c_Format) + "mA = " + (outputcurrent * c_Scale1000).ToString(c_Format) + "mA";
                        if (obj.CableData != null)
                        {
                            deviceData.VerboseTextMust = deviceData.VerboseTextMust + " + " + obj.CableData.InputCurrentMust.ToString(c_Format) + "mA";
                        }
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Series Resistance: " + devPowerSupply.SeriesResistanceValue.ToString(c_Format) + "Ohm\r\n";
                        // The extra input and output voltage lines only appear when the series
                        // resistance parameter is set.
                        if (devPowerSupply.SeriesResistance != null)
                        {
                            deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Input Voltage: " + ouputvoltage.ToString(c_Format) + "V\r\n";
                            deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Output Voltage: " + deviceData.InputVoltageMust.ToString(c_Format) + "V = " + ouputvoltage.ToString(c_Format) + "V - " + devPowerSupply.SeriesResistanceValue.ToString(c_Format) + "Ohm*" + (deviceData.InputCurrentMust * c_Scale1000).ToString(c_Format) + "mA\r\n";
                        }
                        else
                        {
                            deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Output Voltage: " + ouputvoltage.ToString(c_Format) + "V\r\n";
                        }
                    }
                    break;
                case ((enumDeviceType.dtJunctionBox)):
                    clsDevJunctionBox devJunctionBox = obj.Device as clsDevJunctionBox;
                    // The junction box's internal resistance, which is added to each spur path.
                    double spurSeriesResistnace = devJunctionBox.SpurSeriesResistanceValue;
                    foreach (clsCheckObj spurObj in obj.Spurs)
                    {
                        // Each spur's requirement is its cable's input voltage plus the drop over
                        // the spur resistance. Example: 9.2 V, 0.02 A and 5 Ohm give 9.3 V. Spur
                        // CableData is read without a null check; the recursion has sized every
                        // spur cable before this point.
                        MaxSpurVoltage = Math.Max(MaxSpurVoltage, spurObj.CableData.InputVoltageMust + spurSeriesResistnace * spurObj.CableData.InputCurrentMust);
                        spurCurrentSum += spurObj.CableData.InputCurrentMust;
                    }
                    MaxTrunkVoltage =Math.Max(MaxTrunkVoltage, MaxSpurVoltage);
                    // The box needs the highest of the trunk voltage, the spur voltage and its own
                    // minimum input voltage.
                    deviceData.InputVoltageMust = Math.Max(MaxTrunkVoltage, devJunctionBox.MinInputVoltageValue);
                    // Example: spurs of 20 and 30 mA, 5 mA internal and 100 mA to the outs give
                    // 155 mA.
                    deviceData.InputCurrentMust = spurCurrentSum + devJunctionBox.CurrentInternalValue + outputcurrent;
                    deviceData.SeriesResistance = devJunctionBox.SeriesResistanceValue;

                    if (clsGlobals.VerboseMode)
                    {
                        deviceData.VerboseTextMust = "  Spur Current Sum: " + (spurCurrentSum * c_Scale1000).ToString(c_Format) + "mA\r\n";
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Max. Spur Voltage: " + MaxSpurVoltage.ToString(c_Format) + "V\r\n";
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Trunk Current: " + (outputcurrent * c_Scale1000).ToString(c_Format) + "mA\r\n";
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Trunk Voltage: " + MaxTrunkVoltage.ToString(c_Format) + "V\r\n";
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Input Current: " + (deviceData.InputCurrentMust * c_Scale1000).ToString(c_Format) + "mA = \r\n" + (spurCurrentSum * c_Scale1000).ToString(c_Format) + "mA + " + (outputcurrent * c_Scale1000).ToString(c_Format) + "mA + " + (devJunctionBox.CurrentInternalValue * c_Scale1000).ToString(c_Format) + "mA\r\n";
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Input Voltage: " + deviceData.InputVoltageMust.ToString(c_Format) + "V\r\n";
                        if (devJunctionBox.SeriesResistance != null)
                        {
                            deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Input Voltage: " + ouputvoltage.ToString(c_Format) + "V\r\n";
                            deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Output Voltage: " + deviceData.InputVoltageMust.ToString(c_Format) + "V = " + ouputvoltage.ToString(c_Format) + "V - " + devJunctionBox.SeriesResistanceValue.ToString(c_Format) + "Ohm*" + (deviceData.InputCurrentMust * c_Scale1000).ToString(c_Format) + "mA\r\n";
                        }
                        else
                        {
                            deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Output Voltage: " + ouputvoltage.ToString(c_Format) + "V\r\n";
                        }
                    }
                    break;
                case ((enumDeviceType.dtFieldBusBarrier)):
                    clsDevFieldBusBarrier devFieldBusBarrier = obj.Device as clsDevFieldBusBarrier;
                    foreach (clsCheckObj spurObj in obj.Spurs)
                    {
                        // Same as the junction box, but without spur series resistance and without
                        // an internal current.
                        MaxSpurVoltage = Math.Max(MaxSpurVoltage, spurObj.CableData.InputVoltageMust);
                        spurCurrentSum += spurObj.CableData.InputCurrentMust;
                    }
                    MaxTrunkVoltage = Math.Max(MaxTrunkVoltage, MaxSpurVoltage);
                    // Imax/Vmax/Iout/Uout Fieldbus Barrier correction
                    deviceData.InputVoltageMust = Math.Max(MaxTrunkVoltage, devFieldBusBarrier.MinInputVoltageValue);
                    deviceData.InputCurrentMust = spurCurrentSum + outputcurrent;

                    if (clsGlobals.VerboseMode)
                    {
                        deviceData.VerboseTextMust = "  Spur Current Sum: " + (spurCurrentSum * c_Scale1000).ToString(c_Format) + "mA\r\n";
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Max. Spur Voltage: " + MaxSpurVoltage.ToString(c_Format) + "V\r\n";
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Trunk Current: " + (outputcurrent * c_Scale1000).ToString(c_Format) + "mA\r\n";
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Trunk Voltage: " + MaxTrunkVoltage.ToString(c_Format) + "V\r\n";
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Input Current (is corrected later): " + (deviceData.InputCurrentMust * c_Scale1000).ToString(c_Format) + "mA = \r\n" + (spurCurrentSum * c_Scale1000).ToString(c_Format) + "mA + " + (outputcurrent * c_Scale1000).ToString(c_Format) + "mA\r\n";
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Input Voltage: " + deviceData.InputVoltageMust.ToString(c_Format) + "V\r\n";
                    }
                    break;
                case ((enumDeviceType.dtLPBarrier)):
                    clsDevLPBarrier devLPBarrier = obj.Device as clsDevLPBarrier;
                    deviceData.InputCurrentMust = outputcurrent;
                    // A low-power barrier adds its own losses to the outs' requirement: current
                    // times series resistance plus the fixed drop. Example: 0.1 A, 10 Ohm, 1 V
                    // drop and a 12 V trunk give 1 + 1 + 12 = 14 V.
                    deviceData.InputVoltageMust = outputcurrent * devLPBarrier.SeriesResistanceValue + devLPBarrier.VoltageDropValue + MaxTrunkVoltage;
                    deviceData.SeriesResistance = devLPBarrier.SeriesResistanceValue;
                    deviceData.VoltageDrop = devLPBarrier.VoltageDropValue;
                    if (clsGlobals.VerboseMode)
                    {
                        deviceData.VerboseTextMust = "  Input Current: " + (deviceData.InputCurrentMust * c_Scale1000).ToString(c_Format) + "mA\r\n";
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Series Resistance: " + devLPBarrier.SeriesResistanceValue.ToString(c_Format) + "Ohm\r\n";
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Voltage Drop: " + devLPBarrier.VoltageDropValue.ToString(c_Format) + "Ohm\r\n";
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Ouput Voltage: " + MaxTrunkVoltage.ToString(c_Format) + "V\r\n";
                        deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Input Voltage: " + deviceData.InputVoltageMust.ToString(c_Format) + "V = " + devLPBarrier.SeriesResistanceValue.ToString(c_Format) + "Ohm*" + (deviceData.InputCurrentMust * c_Scale1000).ToString(c_Format) + "mA + " + MaxTrunkVoltage.ToString(c_Format) + "V\r\n";
                    }
                    break;
                case (enumDeviceType.dtEndDevice):
                    clsDevEndDevice devEndDevice = obj.Device as clsDevEndDevice;
                    clsParamBool clsPBTmp = devEndDevice.OwnPowerSupply;
                    // An end device with its own supply draws nothing from the segment, so both
                    // needs are zero and no verbose text is written for it.
                    if (clsPBTmp != null && clsPBTmp.Value == true)
                    {
                        deviceData.InputVoltageMust = 0.0;
                        deviceData.InputCurrentMust = 0.0;
                    }
                    else
                    {
                        // A missing minimum voltage parameter counts as 0 V, while InputCurrent is
                        // read without a null check.
                        deviceData.InputVoltageMust = devEndDevice.MinInputVoltage != null ? devEndDevice.MinInputVoltageValue : 0.0;
                        deviceData.InputCurrentMust = devEndDevice.InputCurrent.ValueScaled;
                        if (clsGlobals.VerboseMode)
                        {
                            deviceData.VerboseTextMust = "  Input Current: " + (deviceData.InputCurrentMust * c_Scale1000).ToString(c_Format) + "mA\r\n";
                            deviceData.VerboseTextMust = deviceData.VerboseTextMust + "  Input Voltage: " + deviceData.InputVoltageMust.ToString(c_Format) + "V\r\n";
                        }
                    }
                    break;
                case (enumDeviceType.dtSimpleDevice):
                    // don't care about input power for these devices
                    break;
            }
            // Is starts as a copy of Must; assigning the data back to the object is what attaches
            // a freshly created instance.
            deviceData.InputCurrentIs = deviceData.InputCurrentMust;
            deviceData.InputVoltageIs = deviceData.InputVoltageMust;
            obj.DeviceData = deviceData;
        }
    }
    #endregion
}
