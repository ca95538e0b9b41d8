/*
 * Turns DataTable query results into quoted CSV text, builds parenthesised integer lists and
 * timestamp strings for file names, and converts result text into Situacao values. GetCSV and
 * GetCSV2 fetch a table through SQL.Q and hand it to CriaCSV or CriaCSV2, which share
 * BuildHeaderRow and dispose the table they receive. CalculaSituacao title-cases the text and
 * picks one of three mappers by nivel. Each mapper reads the enum through GetCodigoEnum and writes
 * its display text through GetEnumDescription.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text;
using System.Security.Cryptography;
using System.ComponentModel;
using InovarMais.Core.Shared;
using InovarMais.Core;
using System.Collections;
using System.Reflection;

namespace selneLor
{
    public class Utils
    {
        /// <summary>
        /// Finds the member of T whose field name, or else whose Description, equals Descricao
        /// exactly and case-sensitively; each field's name is tested before its Description. With T
        /// = ResultadoMatricula, both 'NaoTransita' and 'Não Transita' give NaoTransita.
        /// </summary>
        public static T GetCodigoEnum<T>(string Descricao)
        {
            Type enumType = typeof(T);
            Type t = typeof(DescriptionAttribute);

            if (!enumType.IsEnum)
            {
                throw new InvalidOperationException();
            }

            foreach (var field in enumType.GetFields())
            {
                if (field.Name == Descricao)
                {
                    return (T)field.GetValue(null);
                }
                var attribute = Attribute.GetCustomAttribute(field, t) as DescriptionAttribute;
                if (attribute != null)
                {
                    if (attribute.Description == Descricao)
                    {
                        return (T)field.GetValue(null);
                    }
                }
            }

            // No field matched by name or Description, so the text is rejected instead of being
            // mapped to a default.
            throw new ArgumentException($"Invalid parameter '{Descricao}' for function Utils.GetCodigoEnum.", nameof(Descricao));
        }

        /// <summary>
        /// Returns the first DescriptionAttribute text of the value's member, or the member name
        /// when it has none; ResultadoMatricula.NaoAprovado gives 'Não Aprovado'.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            // Get the Description attribute value for the enum value
            var fi = value.GetType().GetField(value.ToString());
            var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes != null && attributes.Length > 0)
            {
                return attributes[0].Description;
            }

            return value.ToString();
        }

        #region Função geradora de ficheiros CSVs

        /// <summary>
        /// Writes each row of dt as one line of double-quoted, comma-joined fields, leaving out the
        /// last ind columns. With four columns and ind = 1, each line holds columns 0 to 2, and the
        /// header, when Config.AddHeadersToCSV is set, names the same three.
        /// </summary>
        public static string CriaCSV(DataTable dt, int ind = 0)
        {
            StringBuilder sb = new StringBuilder();
            // A table with no rows gives an empty string, without a header line.
            if (dt.Rows.Count == 0) {
                return sb.ToString();
            }
            if (Config.AddHeadersToCSV){
                sb.AppendLine(BuildHeaderRow(dt, dt.Columns.Count - ind));
            }
            foreach (DataRow row in dt.Rows)
            {
                ArrayList arrLine = new ArrayList();
                object[] fields = row.ItemArray;

                for (int i = 0; i < fields.Length - ind; i++)
                {
                    // Dates are written as yyyy-MM-dd, dropping the time; the test compares the
                    // runtime type name, so DBNull and every other type go to the branch below.
                    if (fields[i].GetType().Name == "DateTime"){
                        arrLine.Add("\"" + ((DateTime)fields[i]).ToString("yyyy-MM-dd") + "\"");
                    }
                    else{
                        // Other values are trimmed and each inner double quote is doubled, so a"b
                        // is written as "a""b"; DBNull becomes an empty quoted field.
                        arrLine.Add("\"" + fields[i].ToString().Trim().Replace("\"", "\"\"") + "\"");
                    }
                }

                // A row yields no line only when no columns remain after removing ind.
                if (arrLine.Count > 0)
                {
                    var value = String.Join(",", arrLine.ToArray());
                    sb.AppendLine(value);
                }
            }
            // The table passed in is disposed here, so callers must not use dt after this call.
            dt.Dispose();
            return sb.ToString();
        }

        /// <summary>
        /// Quotes like CriaCSV but returns one list entry per line and drops one more trailing
        /// column than ind: with five columns and ind = 0, entries hold columns 0 to 3.
        /// </summary>
        public static List<String> CriaCSV2(DataTable dt, int ind = 0)
        {
            List<String> lstCSV = new List<string>();
            if(dt.Rows.Count == 0){
                return new List<String>();
            }
            if (Config.AddHeadersToCSV)
            {
                // The header, when enabled, is the first entry and uses the same reduced column
                // count as the rows.
                lstCSV.Add(BuildHeaderRow(dt, dt.Columns.Count - (1 + ind)));
            }
            foreach (DataRow row in dt.Rows)
            {
                ArrayList arrLine = new ArrayList();
                object[] fields = row.ItemArray;

                for (int i = 0; i < fields.Length - (1 + ind); i++){
                    if (fields[i].GetType().Name == "DateTime"){
                        arrLine.Add("\"" + ((DateTime)fields[i]).ToString("yyyy-MM-dd") + "\"");
                    }
                    else{
                        arrLine.Add("\"" + fields[i].ToString().Trim().Replace("\"", "\"\"") + "\"");
                    }
                }

                if (arrLine.Count > 0){
                    lstCSV.Add(String.Join(",", arrLine.ToArray()));
                }
            }
            dt.Dispose();
            return lstCSV;
        }

        /// <summary>
        /// Quotes the first columnCount column names, without doubling inner quotes, and joins them
        /// with commas.
        /// </summary>
        private static string BuildHeaderRow(DataTable dt, int columnCount)
        {
            ArrayList arrHeader = new ArrayList();
            for (int i = 0; i < columnCount; i++)
            {
                arrHeader.Add("\"" + dt.Columns[i].ColumnName + "\"");
            }
            return String.Join(",", arrHeader.ToArray());
        }

        /// <summary>
        /// Formats the integers as a parenthesised comma list, e.g. {3, 7} gives (3,7); null or
        /// empty input gives (-1), so the result is never an empty pair of brackets.
        /// </summary>
        public static string BuildIn(IEnumerable<int> lst)
        {
            if (lst == null || lst.Count() == 0)
            {
                return "(-1)";
            }
            else {
                return $"({String.Join(",", lst.ToArray())})";
            }
        }

        /// <summary>
        /// Passes bd, _sql and SQL.EmptyParam to SQL.Q and converts the returned table with
        /// CriaCSV, keeping all columns.
        /// </summary>
        public static string GetCSV(BdItem bd, string _sql)
        {
            try {
                DataTable dt = SQL.Q(bd, _sql, SQL.EmptyParam);
                if (dt.Rows.Count == 0){
                    return "";
                }
                return CriaCSV(dt);
            }
            catch {
                return "";
            }
        }

        /// <summary>
        /// List form of GetCSV: it goes through CriaCSV2, so the last column of the result is
        /// dropped, and an empty list stands for either no rows or any exception.
        /// </summary>
        public static List<String> GetCSV2(BdItem bd, string _sql)
        {
            try
            {
                DataTable dt = SQL.Q(bd, _sql, SQL.EmptyParam);

                if (dt.Rows.Count == 0)
                {
                    return new List<String>();
                }
                return CriaCSV2(dt);
            }
            catch {
                return new List<String>();
            }
        }

        #endregion

        #region Nome de ficheiro com Data e hora

        /// <summary>
        /// Builds a yyyyMMddHHmmss stamp from local time, with each part after the year padded to
        /// two digits, e.g. month 3 and second 5 become 03 and 05.
        /// </summary>
        public static string DaDataParaFicheiro()
        {
            DateTime d = DateTime.Now;

            return d.Year + DoisDigitos(d.Month) + DoisDigitos(d.Day) + DoisDigitos(d.Hour) + DoisDigitos(d.Minute) + DoisDigitos(d.Second);
        }

        /// <summary>
        /// Prefixes a zero to numbers below 10; other numbers are returned unchanged.
        /// </summary>
        private static String DoisDigitos(int num){
            if(num < 10){
                return "0" + num.ToString();
            }
            return num.ToString();
        }
        #endregion

        public static Situacao CalculaSituacao(String situacaoMatricula, Int32 nivel)
        {
            // Title-casing with the current culture lets lower-case input such as 'não aprovado'
            // become 'Não Aprovado' and match a Description; ToTitleCase leaves words that are
            // already all upper case unchanged.
            var baseSituacao = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(situacaoMatricula);
            // nivel 13, 10 and 8 use the ciclo mapping, 16 the 12º ano mapping, and any other
            // value the remaining mapping.
            if(nivel == 13 || nivel == 10 || nivel == 8){
                return CalculaSituacaoFinalCiclo(baseSituacao);
            }
            else if(nivel == 16)
            {
                return CalculaSituacaoFinal12Ano(baseSituacao);
            }
            return CalculaSituacaoFinalRestantes(baseSituacao);
        }

        /// <summary>
        /// Maps Transita and Aprovado to Aprovado (3) and NaoTransita and NaoAprovado to
        /// NaoAprovado (4); text that GetCodigoEnum cannot match throws ArgumentException.
        /// </summary>
        public static Situacao CalculaSituacaoFinalCiclo(String situacaoMatricula)
        {
            Situacao s = new Situacao();
            var m = GetCodigoEnum<ResultadoMatricula>(situacaoMatricula);
           
            if(m == ResultadoMatricula.Transita || m == ResultadoMatricula.Aprovado){
                s.Codigo = (int)ResultadoMatricula.Aprovado;
                s.Descricao = GetEnumDescription(ResultadoMatricula.Aprovado);
            } else if (m == ResultadoMatricula.NaoTransita || m == ResultadoMatricula.NaoAprovado) {
                s.Codigo = (int)ResultadoMatricula.NaoAprovado;
                s.Descricao = GetEnumDescription(ResultadoMatricula.NaoAprovado);
            } else {
                // Other results keep their own code and the text as passed in, not the enum
                // Description; e.g. 'Pendente' gives code 6 with text 'Pendente'.
                s.Codigo = (int)m;
                s.Descricao = situacaoMatricula;
            }
            return s;
        }

        /// <summary>
        /// Used for nivel 16: pass results become Concluiu (9, 'Concluiu') and fail results become
        /// code 10; other results keep their code and text as in the ciclo mapping.
        /// </summary>
        public static Situacao CalculaSituacaoFinal12Ano(String situacaoMatricula)
        {
            Situacao s = new Situacao();
            var m = GetCodigoEnum<ResultadoMatricula>(situacaoMatricula);

            if (m == ResultadoMatricula.Transita || m == ResultadoMatricula.Aprovado)
            {
                s.Codigo = (int)ResultadoMatricula.Concluiu;
                s.Descricao = GetEnumDescription(ResultadoMatricula.Concluiu);
            }
            else if (m == ResultadoMatricula.NaoTransita || m == ResultadoMatricula.NaoAprovado)
            {
                s.Codigo = (int)ResultadoMatricula.NaoConcluiu;
                s.Descricao = GetEnumDescription(ResultadoMatricula.NaoConcluiu);
            }
            else
            {
                s.Codigo = (int)m;
                s.Descricao = situacaoMatricula;
            }
            return s;
        }

        /// <summary>
        /// Used for every other nivel: pass results become Transita (1, 'Transita') and fail
        /// results NaoTransita (2, 'Não Transita'), so an 'Aprovado' input is reported as
        /// 'Transita'.
        /// </summary>
        public static Situacao CalculaSituacaoFinalRestantes(String situacaoMatricula)
        {
            Situacao s = new Situacao();
            var m = GetCodigoEnum<ResultadoMatricula>(situacaoMatricula);

            if (m == ResultadoMatricula.Transita || m == ResultadoMatricula.Aprovado)
            {
                s.Codigo = (int)ResultadoMatricula.Transita;
                s.Descricao = GetEnumDescription(ResultadoMatricula.Transita);
            }
            else if (m == ResultadoMatricula.NaoTransita || m == ResultadoMatricula.NaoAprovado)
            {
                s.Codigo = (int)ResultadoMatricula.NaoTransita;
                s.Descricao = GetEnumDescription(ResultadoMatricula.NaoTransita);
            }
            else
            {
                s.Codigo = (int)m;
                s.Descricao = situacaoMatricula;
            }
            return s;
        }
    }
}
