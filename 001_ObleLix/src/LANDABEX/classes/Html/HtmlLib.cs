/*
 * Builds HTML fragments that show a test's data tables. Each getTables overload wraps the test in
 * an Ensayo_extended, asks it for its numbered tables as lists of Pairs, and hands each list to
 * getTable, which turns it into one titled table inside a div. Two overloads pick a layout from
 * the display. When displayHeight divided by displayWidth is below 1.5, tables go in pairs with
 * the non-full-width class; otherwise most tables get a row of their own with the full-width
 * class. Divs styled clear:left separate the groups, and callers receive the StringBuilder to
 * embed its text.
 */
using System;
using System.Collections.Generic;
using System.Text;

using LANDABEX.classes.IOChannel;
using static VBDataStruct.HAD_CON_GEN;
using ObleLix.clases.Utils;
using LANDABEX.dataBase;
using static LANDABEX.classes.IOChannel.IO_Landabex;
using LANDABEX.classes.Sectorviewer;


namespace LANDABEX.classes.Html
{
    class HtmlLib
    {
        internal HtmlLib() { }

        /// <summary>
        /// Takes the test at _indexEnsayo from the file's sector, plus that index's owner if it can
        /// be found, and emits tables 0 through 5; tables 6 and 7 are not used by this overload.
        /// </summary>
        internal static StringBuilder getTables(FILE_ebd ebd, int _indexEnsayo)
        {
            // A quotient below 1.5 picks the paired layout, and a quotient of 1.5 or more picks
            // the stacked one; every overload that checks the display uses the same test.
            if (ObleLix.clases.Utils.Utils.displayHeight / ObleLix.clases.Utils.Utils.displayWidth < 1.5)
            {
                var ret2 = new StringBuilder();
                LANDABEX.classes.IOChannel.Ensayo_extended ens2 = new Ensayo_extended(ebd.sector.Ensayo[_indexEnsayo]);
                // Any exception while looking up the owner, not only a missing one, leaves
                // SectorviewerOwner null, so the tables are still built. The ?. operators already
                // give null when IO_Landabex_Owner or the looked-up entry is null.
                try
                {
                    ens2.SectorviewerOwner = (ebd.IO_Landabex_Owner?.listaEnsayos[_indexEnsayo])?.SectorviewerOwner;
                }
                catch
                {
                    ens2.SectorviewerOwner = null;
                }
                       

                ret2.AppendLine("<div>");
                // Tables 0 and 1 are placed side by side with allwidth false; table 2 then takes a
                // full-width div of its own, and tables 3, 4 and 5 repeat the pattern.
                ret2.AppendLine(getTable(ens2.getTable0(), false).ToString());
                ret2.AppendLine(getTable(ens2.getTable1(), false).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                ret2.AppendLine("<div>");
                ret2.AppendLine(getTable(ens2.getTable2(), true).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");

                ret2.AppendLine("<div>");
                ret2.AppendLine(getTable(ens2.getTable3(), false).ToString());
                ret2.AppendLine(getTable(ens2.getTable4(), false).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                ret2.AppendLine("<div>");
                ret2.AppendLine(getTable(ens2.getTable5(), true).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");

                return ret2;
            }
            else
            {
                // In the stacked layout every table is rendered with allwidth true, so each one
                // gets the tcol2 wrapper.
                var ret2 = new StringBuilder();
                LANDABEX.classes.IOChannel.Ensayo_extended ens2 = new Ensayo_extended(ebd.sector.Ensayo[_indexEnsayo]);
                try
                {
                    ens2.SectorviewerOwner = (ebd.IO_Landabex_Owner?.listaEnsayos[_indexEnsayo])?.SectorviewerOwner;
                }
                catch
                {
                    ens2.SectorviewerOwner = null;
                }
                ret2.AppendLine("<div>");
                ret2.AppendLine(getTable(ens2.getTable0(), true).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                ret2.AppendLine(getTable(ens2.getTable1(), true).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                ret2.AppendLine("<div>");
                ret2.AppendLine(getTable(ens2.getTable2(), true).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                ret2.AppendLine(getTable(ens2.getTable3(), true).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                ret2.AppendLine(getTable(ens2.getTable4(), true).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                ret2.AppendLine("<div>");
                ret2.AppendLine(getTable(ens2.getTable5(), true).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                return ret2;
            }
         }

        /// <summary>
        /// Makes the same layout choice for a compressed test, with no owner lookup. This overload
        /// also shows table 7 and lets TypeTest decide which of tables 3 to 6 appear.
        /// </summary>
        internal static StringBuilder getTables(Ensayos_Comprimidos _ensayo)
        {
            if (ObleLix.clases.Utils.Utils.displayHeight / ObleLix.clases.Utils.Utils.displayWidth < 1.5)
            {
                // Paired layout: tables 0 and 1 are side by side, then tables 2 and 7 are each
                // full width.
                var ret2 = new StringBuilder();
                var ens2 = new Ensayo_extended(_ensayo);
                ret2.AppendLine("<div>");
                ret2.AppendLine(getTable(ens2.getTable0(), false).ToString());
                ret2.AppendLine(getTable(ens2.getTable1(), false).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                ret2.AppendLine("<div>");
                ret2.AppendLine(getTable(ens2.getTable2(), true).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div>");
                ret2.AppendLine(getTable(ens2.getTable7(), true).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");

                // TypeTest 0 shows tables 5 and 4 side by side, then table 6; any other value
                // shows only table 3, at full width.
                if (ens2.TypeTest == 0)
                {
                    ret2.AppendLine("<div>");

                ret2.AppendLine(getTable(ens2.getTable5(), false).ToString());
                ret2.AppendLine(getTable(ens2.getTable4(), false).ToString());

                    ret2.AppendLine("</div>");
                    ret2.AppendLine("<div style = \"clear:left\" ></div>");
                    ret2.AppendLine("<div>");
                    ret2.AppendLine(getTable(ens2.getTable6(), false).ToString());
                    ret2.AppendLine("</div>");
                }
                else
                {
                    ret2.AppendLine("<div style = \"clear:left\" ></div>");
                    ret2.AppendLine(getTable(ens2.getTable3(), true).ToString());
                    ret2.AppendLine("</div>");
                }

                ret2.AppendLine("<div style = \"clear:left\" ></div>");

                return ret2;
            }
            else
            {
                // Stacked layout for compressed tests: tables 0, 1 and 2 are each full width,
                // before the TypeTest split.
                var ret2 = new StringBuilder();
             var ens2 = new Ensayo_extended(_ensayo);
                ret2.AppendLine("<div>");
                ret2.AppendLine(getTable(ens2.getTable0(), true).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                ret2.AppendLine(getTable(ens2.getTable1(), true).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                ret2.AppendLine("<div>");
                ret2.AppendLine(getTable(ens2.getTable2(), true).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                // Here TypeTest 0 shows tables 7, 4, 5 and 6, each full width. Any other value
                // shows only table 3, so table 7 never appears in this layout for such tests.
                if (ens2.TypeTest == 0)
                {
                    ret2.AppendLine("<div style = \"clear:left\" ></div>");
                    ret2.AppendLine(getTable(ens2.getTable7(), true).ToString());
                    ret2.AppendLine("</div>");
                    ret2.AppendLine("<div style = \"clear:left\" ></div>");
                    ret2.AppendLine(getTable(ens2.getTable4(), true).ToString());
                    ret2.AppendLine("</div>");
                    ret2.AppendLine("<div style = \"clear:left\" ></div>");
                    ret2.AppendLine("<div>");
                    ret2.AppendLine(getTable(ens2.getTable5(), true).ToString());
                    ret2.AppendLine("</div>");
                    ret2.AppendLine("<div style = \"clear:left\" ></div>");

                    ret2.AppendLine(getTable(ens2.getTable6(), true).ToString());
                    ret2.AppendLine("</div>");
                }
                else
                {
                    ret2.AppendLine("<div style = \"clear:left\" ></div>");
                    ret2.AppendLine(getTable(ens2.getTable3(), true).ToString());
                    ret2.AppendLine("</div>");
                }
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                return ret2;
            }
        }
        /// <summary>
        /// Takes an already built Ensayo_extended, so any owner must be set by the caller. It
        /// ignores the display ratio and always uses the paired layout, with only table 4 or table
        /// 3 at full width.
        /// </summary>
        internal static StringBuilder getTables(Ensayo_extended _ensayo)
        {
                var ret2 = new StringBuilder();
                var ens2 = _ensayo;
                ret2.AppendLine("<div>");
                ret2.AppendLine(getTable(ens2.getTable0(), false).ToString());
                ret2.AppendLine(getTable(ens2.getTable1(), false).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                ret2.AppendLine("<div>");

                // Tables 2 and 7 share one div here, both with allwidth false, unlike the
                // compressed overload, which gives each its own full-width div.
                ret2.AppendLine(getTable(ens2.getTable2(), false).ToString());
                    ret2.AppendLine(getTable(ens2.getTable7(), false).ToString());
                ret2.AppendLine("</div>");
                ret2.AppendLine("<div style = \"clear:left\" ></div>");



                // TypeTest 0 pairs tables 5 and 6 and then puts table 4 at full width; otherwise
                // table 3 stands alone at full width.
                if (ens2.TypeTest == 0)
                {
                    ret2.AppendLine("<div>");
                    ret2.AppendLine(getTable(ens2.getTable5(), false).ToString());
                    ret2.AppendLine(getTable(ens2.getTable6(), false).ToString());
                    ret2.AppendLine("</div>");
                    ret2.AppendLine("<div style = \"clear:left\" ></div>");
                    ret2.AppendLine("<div>");
                    ret2.AppendLine(getTable(ens2.getTable4(), true).ToString());

                    ret2.AppendLine("</div>");
                }
                else
                {
                    ret2.AppendLine("<div style = \"clear:left\" ></div>");
                    ret2.AppendLine(getTable(ens2.getTable3(), true).ToString());
                    ret2.AppendLine("</div>");
                }
                ret2.AppendLine("<div style = \"clear:left\" ></div>");
                return ret2;
        }
        /// <summary>
        /// Renders one list of Pairs. The first entry supplies only the header text, and every
        /// later entry becomes a row holding its name followed by one cell per tag string. The list
        /// must hold at least one entry, or pares[0] throws.
        /// </summary>
        protected static StringBuilder getTable(List<Pairs> pares, bool allwidth = false)
        {

            var ret = new StringBuilder();
            // allwidth picks the wrapper class: tfila for a table placed beside another, tcol2 for
            // a full-width one.
            if (!allwidth)
            {
                ret.AppendLine("<div class =\"tfila\">");


            }
            else
            {

                ret.AppendLine("<div class =\"tcol2\">");
            }
            ret.AppendLine("<table class=\"tbl1\">");
            var clase = "\"th1\"";
            // The header spans the name column plus the tag count of the first data row, so 3 tags
            // give colspan 4. When the list holds only the title entry, that entry's own tags are
            // counted instead. Rows with more or fewer tags than row 1 are not padded.
            var colspan = (pares.Count > 1 ? pares[1].tag.Length : pares[0].tag.Length) + 1;
            ret.AppendLine(string.Format("<th class= {0} colspan={1}>{2} </th>",clase,colspan, pares[0].name ));

            // The loop starts at 1 because entry 0 was used for the header; with a single-entry
            // list the table has a header and no rows.
            for (int i = 1; i < pares.Count; i++)
            {
                var resto = string.Empty;

                foreach (var t in pares[i].tag)
                {
                    // A null tag becomes an empty cell. Text is cut at the first NUL character, so
                    // "12.5" followed by two NUL characters yields "12.5", and a tag that starts
                    // with NUL yields an empty cell.
                    var a = (t == null) ? "" : t;
                    var ix = a.IndexOf('\0');
                    if (ix >= 0)
                    {
                        resto = resto + "<td>" + a.Remove(ix) + "</td>";
                    }
                    else
                    {
                        resto = resto + "<td>" + a + "</td>";
                    }

                }
                // The name cell gets class id1, which sets it apart from the value cells that
                // follow it in the same row.
                ret.AppendLine("<tr><td class=\"id1\">" + pares[i].name + "</td>"
                    + resto
                    + "</tr>");
            }

            ret.AppendLine("</table>");
            ret.AppendLine("</div>");

            return ret;
        }
    }
}
