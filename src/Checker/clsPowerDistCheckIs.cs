using System;

namespace SegPlan.Checker
{
    /// <summary>
    /// Класс создан для выполнения расчетов для проверки Strom am Eingang
    /// </summary>
    public sealed class clsPowerDistCheckIs : ICheckerClass
    {
        /// <summary>
        /// Threshold in amperes; currents are shown in mA by multiplying by 1000.
        /// </summary>
        private const double c_deltaCurrent = 0.001;	//1mA
        private const string c_CFormat = "0.0";
        /// <summary>
        /// Three decimals are used for verbose deltas; c_CFormat with one decimal is used in error
        /// messages.
        /// </summary>
        private const string c_Format = "0.000";	//1mA

        private clsCheckObj _root;
        private clsCheckObj _powerSup;

        private bool _result;
        private enumCheckerResult _chkResult;
        private bool _FBDetected;

        /// <summary>
        /// Never reset, so Cycles counts passes across every CheckIt call of this instance.
        /// </summary>
        private long _cycles;
        private double _deltaCurrent = c_deltaCurrent;
        private string _checkerPrefix = string.Empty;

        private clsCheckObj _shortCircuitObject;
        private clsCheckObj _shortCircuitSpur;
        private SegPlan.Data.clsParamDouble _shortCircuitValue;

        private clsCheckObj _handheldTrunkObject;
        private clsCheckObj _handheldHostObject;
        private clsCheckObj _handheldFieldObject;
        private SegPlan.Data.clsParamDouble _handheldTrunkCurrent;
        private SegPlan.Data.clsParamDouble _handheldHostCurrent;
        private SegPlan.Data.clsParamDouble _handheldFieldCurrent;

        public bool ContinueAfterFail { get { return false; } }

        /// <summary>
        /// Only the root is set. _result, _FBDetected, _cycles and the values from the
        /// Initialize*Check methods keep whatever earlier calls left.
        /// </summary>
        public void Initialize(clsCheckerData CheckerData)
        {
            this._root = CheckerData.RootObject;
        }

        public string Description { get { return null; } }


        public enumCheckerResult Result { get { return _chkResult; } }

        /// <summary>
        /// Метод реализует проверку Strom am Eingang с корректировочным циклом
        /// </summary>
        public enumCheckerResult CheckIt()
        {
            // The loop ends when the largest change reported by the recursion is not below the
            // previous figure, or is at most _deltaCurrent. Starting at 10 A, the first pass stops
            // the loop only if it reports 10 A or more.
            double newDeltaCurrent = 0, prevDeltaCurrent = 10;

            // _root is cleared at the end, so a second CheckIt without Initialize only repeats the
            // previous _result. A root that is not a power supply leaves _result unchanged.
            if (_root != null)
            {
                if (_root.Device.Type == Data.enumDeviceType.dtPowerSupply)
                {
                    _result = true;

                    //Выполнить проверку:
                    clsPowerDistributionData RootData = _root.DeviceData;
                    _powerSup = _root;

                    do
                    {
                        _cycles++;

                        // Every pass restarts from the supply's minimum output voltage, while
                        // currents carry over from the previous pass.
                        RootData.InputVoltageIs = ((SegPlan.Data.clsDevPowerSupply)_powerSup.Device).MinOuputVoltageValue;

                        //Проверять устройства:
                        newDeltaCurrent = 0;
                        doCalculatePowerDistIs(_powerSup, ref newDeltaCurrent);

                        if (newDeltaCurrent >= prevDeltaCurrent) break;

                        prevDeltaCurrent = newDeltaCurrent;
                    } while (newDeltaCurrent > _deltaCurrent);

                    // DeltaCurrent reports the last pass, and this value becomes the threshold for
                    // later calls.
                    _deltaCurrent = newDeltaCurrent;
                }

                //И это все...
                _root = null;
            }

            _chkResult = _result ? enumCheckerResult.ValueOK : enumCheckerResult.ValueNotOK;
            return _chkResult;
        }

        public string RtfReport
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Получить максимальную разницу между предыдущим и текущим значениями силы тока шлейфа.
        /// </summary>
        public double DeltaCurrent { get { return _deltaCurrent; } }

        /// <summary>
        /// Get value, indicating if calculation obtains crossing of FB-barrier.
        /// </summary>
        public bool FBDetected { get { return _FBDetected; } }

        /// <summary>
        /// Получить число циклов, проведенных во время пересчета Strom am Eingang
        /// </summary>
        public long Cycles { get { return _cycles; } }


        /// <summary>
        /// Passes parameters and checks for short circuit check.
        /// </summary>
        public void InitializeShortCircuitCheck(string checkerPrefix, clsCheckObj CheckObject, clsCheckObj CheckSpur, SegPlan.Data.clsParamDouble CheckValue)
        {
            // All Initialize*Check methods write the same _checkerPrefix, so the last call decides
            // the text put before error messages.
            _checkerPrefix = checkerPrefix;
            _shortCircuitObject = CheckObject;
            _shortCircuitSpur = CheckSpur;
            _shortCircuitValue = CheckValue;
        }

        /// <summary>
        /// Passes parameters and checks for handheld end device check.
        /// </summary>
        public void InitializeHandheldEndDeviceCheck(string checkerPrefix, clsCheckObj CheckObject, SegPlan.Data.clsParamDouble CheckValue)
        {
            _checkerPrefix = checkerPrefix;
            _handheldFieldObject = CheckObject;
            _handheldFieldCurrent = CheckValue;
        }

        /// <summary>
        /// Passes parameters and checks for handheld fieldbus check.
        /// </summary>
        public void InitializeHandheldTrunkCheck(string checkerPrefix, clsCheckObj CheckObject, SegPlan.Data.clsParamDouble CheckValue)
        {
            _checkerPrefix = checkerPrefix;
            _handheldTrunkObject = CheckObject;
            _handheldTrunkCurrent = CheckValue;
        }

        /// <summary>
        /// Passes parameters and checks for handheld host check.
        /// </summary>
        public void InitializeHandheldHostCheck(string checkerPrefix, clsCheckObj CheckObject, SegPlan.Data.clsParamDouble CheckValue)
        {
            _checkerPrefix = checkerPrefix;
            _handheldHostObject = CheckObject;
            _handheldHostCurrent = CheckValue;
        }




        /// <summary>
        /// Выполняет расчеты по проверке Strom am Eingang
        /// </summary>
        /// <param name="obj">Объект проверки</param>
        /// <param name="deltaCurrent">Передаваемая переменная для хранения разницы между текущим и новым значением силы тока</param>
        private void doCalculatePowerDistIs(clsCheckObj obj, ref double deltaCurrent)
        {
            // Depth-first walk. The parent sets each child's cable input voltage before the call
            // and reads the child's current back from its cable data afterwards. Voltage drops use
            // the currents of the previous pass.
            double outsCurrent = 0, spursCurrent = 0, sumSpursHostCurrent = 0;

            clsPowerDistributionData ObjData = obj.DeviceData;
            clsPowerDistributionCableData CableData = obj.CableData;

            //Контроль нулевых указателей:
            if (ObjData == null) return;

            //Расчеты указанного максимального тока и напряжения входного сигнала с учетом сопротивления кабеля
            if (CableData != null)
            {
                ObjData.InputCurrentIs = CableData.InputCurrentIs;
                // Voltage at the device after the cable drop: 24 V, 10 Ω and 0.1 A give 23 V.
                ObjData.InputVoltageIs = CableData.InputVoltageIs - CableData.SeriesResistance * CableData.InputCurrentIs;
            }

            //Если есть выход, то выполнить проверку:
            if (obj.Outs.Count > 0)
            {
                // Расчеты с учетом сопротивления устройства и прибавления падения напряжения для подаваемого сигнала.
                double outsDeviceInputVoltage = ObjData.InputVoltageIs - ObjData.SeriesResistance * ObjData.InputCurrentIs - ObjData.VoltageDrop;

                //Проверить все выходные объекты:
                foreach (clsCheckObj CheckObject in obj.Outs)
                {
                    // Данные о кабеле в проверяемом выходном объекте:
                    clsPowerDistributionCableData InnerCableData = CheckObject.CableData;

                    // Проверка нулевых указателей:
                    if (InnerCableData != null)
                    {
                        //Вычисление входного напряжения:
                        InnerCableData.InputVoltageIs = outsDeviceInputVoltage;

                        //Начало расчета для дочерных объектов:
                        doCalculatePowerDistIs(CheckObject, ref deltaCurrent);

                        //Суммирование тока:
                        outsCurrent += InnerCableData.InputCurrentIs;
                    }
                }
            }

            // Добавление Kurzschlussstrom.
            if (_shortCircuitObject == obj) spursCurrent += _shortCircuitValue.ValueScaled;

            // Добавление Handheld-Trunk
            if (_handheldTrunkObject == obj && obj.Cable != null && obj.Cable.TrunkLine == true)
            {
                Data.clsParamLong NumberOfSpurs = null;

                // A positive NumberOfSpurs puts the handheld current into the spur sum. A missing
                // parameter or 0 adds it to the outgoing current directly.
                if (obj.Device.DeviceData.Contains("NumberOfSpurs")) NumberOfSpurs = obj.Device.DeviceData["NumberOfSpurs"] as SegPlan.Data.clsParamLong;

                // Если FBB, то браем ток спюров. Если FBBme, то браем спюр порты и мюльти-хост разъемы.
                if (NumberOfSpurs != null && NumberOfSpurs.Value > 0) spursCurrent += _handheldTrunkCurrent.ValueScaled;
                else outsCurrent += _handheldTrunkCurrent.ValueScaled;
            }

            // Добавление Handheld-Field
            if (_handheldFieldObject == obj && !obj.Device.IsEndDevice() && obj.Cable != null && obj.Cable.TrunkLine == false)
            {
                Data.clsParamLong NumberOfSpurs = null;

                // Same split as for the trunk, here for a non-trunk cable into a device that is
                // not an end device.
                if (obj.Device.DeviceData.Contains("NumberOfSpurs")) NumberOfSpurs = obj.Device.DeviceData["NumberOfSpurs"] as SegPlan.Data.clsParamLong;

                // Если FBB, то браем ток спюров. Если FBBme, то браем спюр порты и мюльти-хост разъемы.
                if (NumberOfSpurs != null && NumberOfSpurs.Value > 0) spursCurrent += _handheldFieldCurrent.ValueScaled;
                else outsCurrent += _handheldFieldCurrent.ValueScaled;
            }

            //Действия в зависимости от типа устройства:
            switch (obj.Device.Type)
            {
                //Блок питания:
                case Data.enumDeviceType.dtPowerSupply:

                    Data.clsDevPowerSupply SupDevice = obj.Device as Data.clsDevPowerSupply;

                    // Вычисление суммы тока спюров, которые идут к хост/мюльти-хост разъемам.
                    foreach (clsCheckObj CheckObject in obj.Spurs) if (CheckObject._connectorAtInputDevice.ConnectorType == Data.enumConnectorType.MHostPowerSupply || CheckObject._connectorAtInputDevice.ConnectorType == Data.enumConnectorType.HostPowerSupply) sumSpursHostCurrent += CheckObject.CableData.InputCurrentIs;

                    //Выполнить проверку для всех шлейфов:
                    foreach (clsCheckObj CheckObject in obj.Spurs)
                    {
                        //Данные о кабеле в проверяемом объекте:
                        clsPowerDistributionCableData SpurData = CheckObject.CableData;

                        if (SpurData != null)
                        {
                            // Spurs from Host or MHost ports are fed from the host output, and
                            // their current is not added to spursCurrent.
                            if (CheckObject._connectorAtInputDevice.ConnectorType == Data.enumConnectorType.MHostPowerSupply || CheckObject._connectorAtInputDevice.ConnectorType == Data.enumConnectorType.HostPowerSupply)
                            {
                                // Определение входного напряжения для спюра, когда спюр идет от хост/мюльти-хост порта блока питания.
                                SpurData.InputVoltageIs = SupDevice.HostOutputVoltageValue - SupDevice.HostSeriesResistanceValue * sumSpursHostCurrent;

                                // The host voltage uses the total host current summed before the
                                // recursion: 24 V, 5 Ω and 0.2 A give 23 V for every host spur.
                                doCalculatePowerDistIs(CheckObject, ref deltaCurrent);

                                // The limit is checked per host spur, so each host spur gets an
                                // error when the common total is too high.
                                if (sumSpursHostCurrent > SupDevice.HostOutputCurrentValue) doAddErrCurrentToHigh(CheckObject, sumSpursHostCurrent, SupDevice.HostOutputCurrentValue);
                            }
                            else
                            {
                                // Определение входного напряжения для спюра, когда спюр идет от спюр порта блока питания.
                                SpurData.InputVoltageIs = ObjData.InputVoltageIs - SupDevice.SeriesResistanceValue * ObjData.InputCurrentIs;

                                // The spur-port voltage uses the supply's own series resistance
                                // and input current.
                                doCalculatePowerDistIs(CheckObject, ref deltaCurrent);

                                // Суммирование тока:
                                spursCurrent += SpurData.InputCurrentIs;
                            }
                        }
                    }

                    //Kurzschlussstrom ?! Прибавление Kurzschlussstrom во входной ток.
                    outsCurrent += spursCurrent;

                    break;

                //Блок разветвления:
                case Data.enumDeviceType.dtJunctionBox:

                    //Контроль указанного объявления:
                    Data.clsDevJunctionBox JBDevice = obj.Device as Data.clsDevJunctionBox;

                    //Определение суммарного тока потребителей для блока разветвления (длины кабелей относительно блоков разветвления не рассчитываются).
                    double totalCableCurrentIs = 0;

                    // Sums the spur currents of the previous pass; with the internal current this
                    // total sets the common drop for every spur.
                    foreach (clsCheckObj CheckObject in obj.Spurs)
                    {
                        // Данные о кабеле в проверяемом объекте:
                        clsPowerDistributionCableData SpurData = CheckObject.CableData;

                        // Контроль нулевых указателей:
                        if (SpurData != null) totalCableCurrentIs += SpurData.InputCurrentIs;
                    }

                    // The internal current counts in the common drop here and again in the box's
                    // own input current below.
                    totalCableCurrentIs += JBDevice.CurrentInternalValue;

                    //Выполнить проверку для всех шлейфов:
                    foreach (clsCheckObj CheckObject in obj.Spurs)
                    {
                        //Данные о кабеле в проверяемом объекте:
                        clsPowerDistributionCableData SpursCable = CheckObject.CableData;
                        // 24 V in, 0.5 V sum drop, 0.3 A × 2 Ω common and 0.05 A × 10 Ω own
                        // resistance give 22.4 V at the spur.
                        if (SpursCable != null)
                        {
                            // Определение входного напряжения:
                            SpursCable.InputVoltageIs = ObjData.InputVoltageIs - JBDevice.SpurSumVoltageDropValue - totalCableCurrentIs * JBDevice.SpurSumSeriesResistanceValue - JBDevice.SpurSeriesResistanceValue * SpursCable.InputCurrentIs;

                            doCalculatePowerDistIs(CheckObject, ref deltaCurrent);

                            double current = SpursCable.InputCurrentIs;

                            // Кроме Short-Circuit Strom, нужно проверять предельные значения для спюров.
                            if (JBDevice.MaxSpurCurrent != null && JBDevice.MaxSpurCurrentValue < SpursCable.InputCurrentIs)
                            {
                                // An over-limit spur counts with the maximum only, and the error
                                // also writes that maximum into the spur device's current.
                                current = JBDevice.MaxSpurCurrentValue;
                                doAddErrCurrentToHigh(CheckObject, SpursCable.InputCurrentIs, JBDevice.MaxSpurCurrentValue);
                            }

                            // The spur set as _shortCircuitSpur adds nothing to the sum.
                            if (CheckObject != _shortCircuitSpur) spursCurrent += current;
                        }
                    }

                    // Добавление тока независимо от спюров.
                    outsCurrent += spursCurrent + JBDevice.CurrentInternalValue;

                    break;

                // Взрывозащита полево-шинного барьера:
                case Data.enumDeviceType.dtFieldBusBarrier:

                    //Контроль указанного объявления:
                    Data.clsDevFieldBusBarrier FBarrierDevice = obj.Device as Data.clsDevFieldBusBarrier;

                    // Set whenever any barrier is reached, and never cleared by this class.
                    _FBDetected = true;

                    //Выполнить проверку для всех шлейфов:
                    foreach (clsCheckObj CheckObject in obj.Spurs)
                    {
                        //Данные о кабеле в проверяемом объекте:
                        clsPowerDistributionCableData SpurData = CheckObject.CableData;

                        if (SpurData != null)
                        {
                            if (FBarrierDevice.MaxSpurCurrent != null)
                            {
                                // Кабельный ток не может быть больше, чем макс. ток шлейфа:
                                SpurData.InputCurrentIs = Math.Min(FBarrierDevice.MaxSpurCurrentValue, SpurData.InputCurrentIs);
                            }

                            SpurData.InputVoltageIs = ObjData.InputVoltageIs;

                            // The spur voltage is limited to the barrier maximum before its own
                            // drop: 28 V in, 24 V max and 0.05 A × 20 Ω give 23 V. Without
                            // MaxSpurVoltage no resistance drop is applied.
                            if (FBarrierDevice.MaxSpurVoltage != null)
                            {
                                if (FBarrierDevice.SpurSeriesResistance == null)
                                {
                                    SpurData.InputVoltageIs = Math.Min(SpurData.InputVoltageIs, FBarrierDevice.MaxSpurVoltageValue);
                                }
                                else
                                {
                                    SpurData.InputVoltageIs = Math.Min(SpurData.InputVoltageIs, FBarrierDevice.MaxSpurVoltageValue);
                                    SpurData.InputVoltageIs = SpurData.InputVoltageIs - SpurData.InputCurrentIs * FBarrierDevice.SpurSeriesResistanceValue;
                                }
                            }

                            doCalculatePowerDistIs(CheckObject, ref deltaCurrent);

                            double current = SpurData.InputCurrentIs;

                            // Кроме Short-Circuit Strom, нужно проверять предельные значения для спюров.
                            if (FBarrierDevice.MaxSpurCurrent != null && FBarrierDevice.MaxSpurCurrentValue < SpurData.InputCurrentIs)
                            {
                                current = FBarrierDevice.MaxSpurCurrentValue;
                                doAddErrCurrentToHigh(CheckObject, SpurData.InputCurrentIs, FBarrierDevice.MaxSpurCurrentValue);
                            }

                            if (CheckObject != _shortCircuitSpur) spursCurrent += current;
                        }
                    }

                    // With a handheld on the trunk, the input current is the larger of two values.
                    // One is the spur total through the barrier function. The other is the
                    // handheld current passed straight through plus the remainder through that
                    // function.
                    if (_handheldTrunkObject == obj)
                    {
                        // Определение максимального значения тока шлейфов.
                        double spurs = FBarrierDevice.MinInputCurrentFkt.CalculateValue(spursCurrent, ObjData.InputVoltageIs);

                        // Определение максимального значения тока шлейфов + handheld.
                        double handheld = _handheldTrunkCurrent.ValueScaled + FBarrierDevice.MinInputCurrentFkt.CalculateValue(spursCurrent - _handheldTrunkCurrent.ValueScaled, ObjData.InputVoltageIs);

                        // В outs добавляется тот ток который обтается больше.
                        outsCurrent += Math.Max(handheld, spurs);
                    }
                    else outsCurrent += FBarrierDevice.MinInputCurrentFkt.CalculateValue(spursCurrent, ObjData.InputVoltageIs);

                    break;
            }

            if (obj.Device.IsEndDevice())
            {
                // An end device draws its required current. Anything summed above, including
                // short-circuit and handheld trunk or field current, is replaced.
                outsCurrent = ObjData.InputCurrentMust;

                // Host, MHost, MSpur and unconnected inputs take the host handheld current; every
                // other connector takes the field handheld current.
                if (obj._connectorAtInputDevice.ConnectorType == Data.enumConnectorType.MHostPowerSupply || obj._connectorAtInputDevice.ConnectorType == Data.enumConnectorType.HostPowerSupply || obj._connectorAtInputDevice.ConnectorType == Data.enumConnectorType.MSpurPowerSupply || obj._connectorAtInputDevice.ConnectorType == Data.enumConnectorType.None)
                {
                    // Если из Host/M-Host - добавление дополнительного тока.
                    if (_handheldHostObject == obj) outsCurrent += _handheldHostCurrent.ValueScaled;
                }
                else
                {
                    // Если из спюра - добавление дополнительного тока.
                    if (_handheldFieldObject == obj) outsCurrent += _handheldFieldCurrent.ValueScaled;
                }
            }

            //Если new_InputCurrentIs/Ges <> InputCurrentIs/Must, то сравнить с точностью:
            if (outsCurrent != ObjData.InputCurrentIs)
            {
                // A previous 0.120 A and a new 0.1235 A give 0.0035 A, which raises deltaCurrent
                // if larger than the value so far.
                double currentChange = Math.Abs(ObjData.InputCurrentIs - outsCurrent);
                deltaCurrent = Math.Max(deltaCurrent, currentChange);

                ObjData.InputCurrentIs = outsCurrent;
                // A power supply keeps its current on its own data only. Other devices also update
                // the cable entry their parent reads back.
                if (obj.Device.Type != Data.enumDeviceType.dtPowerSupply) CableData.InputCurrentIs = outsCurrent;

                //Verbosewerte:
                if (clsGlobals.VerboseMode == true) ObjData.VerboseTextIs = ObjData.VerboseTextIs + "  Delta Current: " + (currentChange * 1000.0).ToString(c_Format) + "mA\r\n";
            }
        }

        /// <summary>
        /// Add error about high current.
        /// </summary>
        private void doAddErrCurrentToHigh(clsCheckObj obj, double current, double maxCurrent)
        {
            // Указатель на данные об устройстве:
            clsPowerDistributionData DevData = obj.DeviceData;

            // Добавление сообщения об ошибке:
            SegPlan.Data.clsXmlErrorDesc ErrorDesc = new SegPlan.Data.clsXmlErrorDesc(clsGlobals.ErrorDescs["errCurrentToHigh"]);
            // The help text takes current and limit in mA with one decimal in slots 0 and 1, so
            // 0.0523 A shows as 52.3.
            ErrorDesc.Description.Text = _checkerPrefix + ErrorDesc.Description.Text;
            ErrorDesc.Description.Help = string.Format(ErrorDesc.Description.Help, (current * 1000.0).ToString(c_CFormat), (maxCurrent * 1000.0).ToString(c_CFormat));
            obj.Device.Errors.Add(ErrorDesc);

            // Корректировка максимального тока:
            DevData.InputCurrentIs = maxCurrent;
            // The device's current is set to the limit and the whole check fails.
            _result = false;
        }
    }
}
