using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using VBDataStruct;

namespace LANDABEX.Controladores.Test
{
    /// <summary>
    /// What the app knows of the instrument's CYMEVIA-TCE: its tests (ListOfTEst, shown by the TCE
    /// list and settings pages) and the TCE variables 44-50 as last read or written.
    /// The instrument's memory is the legacy one: pages of 128 bytes, a test taking its data pages
    /// and then three text pages (model/operator, reference/manufacturer, station/circuit) and a
    /// parameter page. Its bytes are decoded by the legacy reader (HAD_CON_GEN.Sector), fed with
    /// the "Ln: NNN - XX XX ..." lines of the legacy export.
    /// </summary>
    public class TCESettingValues
    {
        internal const int TAM_PAGINA = 128;
        internal const int PAGINAS_INFO = 4;

        public ObservableCollection<TCEItem> ListOfTEst { get; } = new ObservableCollection<TCEItem>();

        /// <summary>
        /// TCE variables by id (44-50) with the type they are written with (CONST.VARIABLE_TYPE).
        /// </summary>
        internal readonly Dictionary<ushort, object> Variables = new Dictionary<ushort, object>();

        internal static byte TipoVariable(ushort _id)
        {
            // The conversion ratio is a real number; encoders, transducer, selection and the
            // count of tests are bytes.
            return _id == (ushort)LANDABEX.Targets.CONST.IDENTIFIERS.byteTCERelacionConversion
                ? LANDABEX.Targets.CONST.VARIABLE_TYPE.FLOAT_TYPE
                : LANDABEX.Targets.CONST.VARIABLE_TYPE.CHAR_TYPE;
        }

        /// <summary>
        /// An entry of the instrument's list: byte 0 the first page of the test, byte 1 its last,
        /// then the test's four information pages.
        /// </summary>
        internal static TCEItem CrearItem(List<byte> _data)
        {
            byte primera = _data[0];
            byte ultima = _data[1];
            var ensayo = Decodificar(_data.GetRange(2, _data.Count - 2), 0);
            return new TCEItem
            {
                Sector = primera,
                Ensayo = ensayo,
                Text = $"{ensayo.NombreEstacion} / {ensayo.NombreCircuito}",
                Detail = $"{ensayo.Fecha} {ensayo.Hora} {ensayo.Modelo} ({ultima - primera + 1 - PAGINAS_INFO} data pages)"
            };
        }

        /// <summary>
        /// The test received from the instrument: every page of it, data pages first.
        /// </summary>
        public void setEnsayoByIndex(int index, List<byte> data)
        {
            TCEItem item = ListOfTEst[index];
            int paginasDatos = data.Count / TAM_PAGINA - PAGINAS_INFO;
            var ensayo = Decodificar(data, paginasDatos);
            ListOfTEst[index] = new TCEItem
            {
                Sector = item.Sector,
                Ensayo = ensayo,
                Text = item.Text,
                Detail = $"{ensayo.Fecha} {ensayo.Hora} {ensayo.Modelo} (loaded, {ensayo.DatosBin.Length} bytes)"
            };
        }

        /// <summary>
        /// Writes the pages as the legacy export's lines, with a one-test allocation table, and
        /// reads them back with the legacy reader.
        /// </summary>
        static HAD_CON_GEN.Ensayos_Comprimidos Decodificar(List<byte> _paginas, int _paginasDatos)
        {
            var lineas = new List<string>();
            for (int p = 0; p < _paginasDatos + PAGINAS_INFO; p++)
            {
                var sb = new StringBuilder("Ln: " + p.ToString("000") + " - ");
                for (int i = 0; i < TAM_PAGINA; i++)
                    sb.Append(_paginas[p * TAM_PAGINA + i].ToString("X2", CultureInfo.InvariantCulture)).Append(' ');
                lineas.Add(sb.ToString());
            }

            var sector = new HAD_CON_GEN.Sector();
            sector.Inicializa();
            sector.LoadFat("Ln: 255 - 00 " + (_paginasDatos + PAGINAS_INFO - 1).ToString("X2") + " FF ");
            sector.LoadCompressTest(lineas);
            return sector.Ensayo[0];
        }
    }
}
