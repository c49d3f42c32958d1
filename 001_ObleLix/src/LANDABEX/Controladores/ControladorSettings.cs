using System;
using System.Threading.Tasks;
using ObleLix;
using ObleLix.Controladores;
using ObleLix.Settings;
using LANDABEX.classes.Settings;
using LANDABEX.Forms.Configuracion;
using LANDABEX.Targets;
using Seltetec.Componentes;
using Seltetec.CoreSettings;

namespace LANDABEX.Controladores
{
    /// <summary>
    /// Controller of the test settings page (reached from the test screens). Init fills the page
    /// from TestSettings, HardwareStatus and EncoderSettings; Accept writes the page back, saves
    /// the settings file and, with an instrument connected, sends every setting to it.
    /// </summary>
    public class ControladorSettings : ControladorBase
    {
        internal FormTestSettings form;

        private CYMEVIA700Settings settings { get { return CYMEVIA700Core.CYMEVIADevice.settings; } }

        public override void Init()
        {
            TestSettings test = settings.testSettings;
            HardwareStatus hw = settings.hardwareStatus;
            EncoderSettings enc = settings.encoderSettings;

            form = new FormTestSettings();
            form.Operacion.set(test.Operacion);
            form.Trigger.set(test.Trigger);
            form.Debounce.set(test.Debounce);
            form.RecLength.set(test.RecLength);
            form.DurClose.setValue(test.DurClose);
            form.DurOpen.setValue(test.DurOpen);
            form.Interval1.setValue(test.Interval1);
            form.Interval2.setValue(test.Interval2);
            form.Retardado.setValuef1(test.VarDelayCap);
            form.Retardado.setValuef2(test.SourceCapRetardada);
            form.Retardado.setValuef3(enc.ValorMovimientoParaIniciar);
            form.Retardado.setUnitf3(enc.GetUnit());
            form.Aux1.set(hw.Aux1Setting);
            form.Aux2.set(hw.Aux2Setting);
            form.Entrada.set(hw.InputMode);
            form.RangoEntrada.set(hw.AnalogInputRange);
            form.Encoder.set((int)enc.EncoderSelection);
            form.FirePushedAcceptButton += Aceptar;
        }

        internal override async void Show()
        {
            await App.Instance.MDPage.ShowNoModal(form, false);
        }

        private async void Aceptar()
        {
            Guardar();
            if (CYMEVIA700Core.CYMEVIADevice.EstaConectado)
                await Task.Run(() => Enviar());
        }

        /// <summary>
        /// Copies the page into the settings and saves the settings file. A segment row left
        /// without a selection keeps its setting.
        /// </summary>
        internal void Guardar()
        {
            TestSettings test = settings.testSettings;
            HardwareStatus hw = settings.hardwareStatus;
            EncoderSettings enc = settings.encoderSettings;

            test.Operacion = Indice(form.Operacion, test.Operacion);
            test.Trigger = Indice(form.Trigger, test.Trigger);
            test.Debounce = Indice(form.Debounce, test.Debounce);
            test.RecLength = Indice(form.RecLength, test.RecLength);
            test.DurClose = (short)form.DurClose.getControl().Valor;
            test.DurOpen = (short)form.DurOpen.getControl().Valor;
            test.Interval1 = (short)form.Interval1.getControl().Valor;
            test.Interval2 = (short)form.Interval2.getControl().Valor;
            test.VarDelayCap = (float)form.Retardado.fila1.getControl().Valor;
            test.SourceCapRetardada = Indice(form.Retardado.fila2, test.SourceCapRetardada);
            enc.ValorMovimientoParaIniciar = (ushort)form.Retardado.fila3.Valor;
            hw.Aux1Setting = Indice(form.Aux1, hw.Aux1Setting);
            hw.Aux2Setting = Indice(form.Aux2, hw.Aux2Setting);
            hw.InputMode = Indice(form.Entrada, hw.InputMode);
            hw.AnalogInputRange = Indice(form.RangoEntrada, hw.AnalogInputRange);
            enc.EncoderSelection = (EncoderSettings.SELECT_ENCODERS)Indice(form.Encoder, (byte)enc.EncoderSelection);
            settings.Save();
        }

        private static byte Indice(ObleLix.CustomControl.SegmentControl _sc, byte _actual)
        {
            return _sc.SelectedSegment < 0 ? _actual : (byte)_sc.SelectedSegment;
        }

        /// <summary>
        /// Sends the settings with BPC_commands: the instrument counts operation, trigger,
        /// debounce, record length and delayed source from 1. The record length has no Send method
        /// and is written as its variable. The encoder is off (0), the travel transducer in the
        /// firmware's mode (1), or a voltage/current measure, forced analog (2).
        /// </summary>
        internal void Enviar()
        {
            TestSettings test = settings.testSettings;
            HardwareStatus hw = settings.hardwareStatus;
            EncoderSettings enc = settings.encoderSettings;
            BPC_commands bpc = CYMEVIA700Core.BPC700;

            bpc.SendOperationConfig(test.OperationByIdxOne);
            bpc.SendTriggerConfig(test.TriggerByIdxOne);
            bpc.SendDebounceConfig(test.DebounceByIdxOne);
            bpc.SendCloseDurationConfig(test.DurClose);
            bpc.SendOpenDurationConfig(test.DurOpen);
            bpc.SendInterval1Config(test.Interval1);
            bpc.SendInterval2Config(test.Interval2);
            bpc.WriteRam((ushort)CONST.IDENTIFIERS.byteRecLength, 1, test.RecLengthByIdxOne);
            bpc.SendSourceCapRetardadaConfig(test.SourceCapRetardadaByIdxOne);
            bpc.SendVarDelayCapConfig((uint)test.VarDelayCap);
            bpc.SendMovementValueConfig(enc.ValorMovimientoParaIniciar);
            bpc.SendConfiguracionAux1(hw.Aux1Setting);
            bpc.SendConfiguracionAux2(hw.Aux2Setting);
            bpc.SendConfiguracionInput(hw.InputMode);
            bpc.SendConfiguracionRangeInput(hw.AnalogInputRange);
            bpc.SendConfiguracionEncoder((byte)(enc.IsNotSelected ? 0 : enc.IsTravellingSelected ? 1 : 2));
        }
    }
}
