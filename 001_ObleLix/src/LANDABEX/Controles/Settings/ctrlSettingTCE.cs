/*
 * Lays out the CYMEVIA-TCE settings as a two-column grid, one row per identifier in the static
 * name table, and hands back what the user typed. The constructor copies each current value out of
 * the shared TCESettingValues.Variables dictionary while holding its lock. Valores later returns
 * each Entry's text by id, unparsed, for the caller to convert and write.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LANDABEX.Controladores.Test;
using Xamarin.Forms;
using static LANDABEX.Targets.CONST;

namespace LANDABEX.Controles.Settings
{
    /// <summary>
    /// The CYMEVIA-TCE settings (variables 44-49): one row per setting, its name and its value as
    /// last read from the instrument.
    /// </summary>
    class ctrlSettingTCE : Grid
    {
        /// <summary>
        /// Only these six ids get a row, and Nombre looks them up here; any other id makes it throw
        /// KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<ushort, string> nombres = new Dictionary<ushort, string>
        {
            { (ushort)IDENTIFIERS.byteTCEEncode1, "Encoder 1" },
            { (ushort)IDENTIFIERS.byteTCEEncode2, "Encoder 2" },
            { (ushort)IDENTIFIERS.byteTCEEncode3, "Encoder 3" },
            { (ushort)IDENTIFIERS.byteTCETipoTransuctor, "Transducer type" },
            { (ushort)IDENTIFIERS.byteTCERelacionConversion, "Conversion ratio" },
            { (ushort)IDENTIFIERS.byteTCESeleccionEncoder, "Encoder selection" },
        };

        readonly Dictionary<ushort, Entry> valores = new Dictionary<ushort, Entry>();

        internal ctrlSettingTCE(TCESettingValues _values)
        {
            Padding = 10;
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            int fila = 0;
            foreach (var par in nombres)
            {
                object valor;
                // The lock is taken on the Variables dictionary itself, so every other reader or
                // writer must lock that same object. An id not yet read leaves valor null, which
                // Convert.ToString turns into an empty Entry.
                lock (_values.Variables)
                    _values.Variables.TryGetValue(par.Key, out valor);
                // The invariant culture makes a conversion ratio of 2.5 show as "2.5", whatever
                // the device's locale.
                var entry = new Entry { Text = Convert.ToString(valor, CultureInfo.InvariantCulture), Keyboard = Keyboard.Numeric };
                valores[par.Key] = entry;
                Children.Add(new Label { Text = par.Value, VerticalTextAlignment = TextAlignment.Center }, 0, fila);
                Children.Add(entry, 1, fila);
                fila++;
            }
        }

        internal static string Nombre(ushort _id)
        {
            return nombres[_id];
        }

        /// <summary>
        /// Each setting's text as the user left it.
        /// </summary>
        internal Dictionary<ushort, string> Valores()
        {
            var salida = new Dictionary<ushort, string>();
            // The text goes out exactly as typed, so it may be empty or not a number; checking it
            // is the caller's job.
            foreach (var par in valores)
                salida[par.Key] = par.Value.Text;
            return salida;
        }
    }
}
