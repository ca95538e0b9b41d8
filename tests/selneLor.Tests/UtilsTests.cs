/*
 * Checks the Utils helpers with fixed inputs, building small DataTables and a one-script data
 * folder where a helper needs them. The assembly attribute turns off parallel runs for every test
 * class. Tests change CultureInfo.CurrentCulture, Config.AddHeadersToCSV and INOVARMAIS_DATA,
 * which the whole process shares.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using InovarMais.Core.Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace selneLor.Tests
{
    public class UtilsTests
    {
        public UtilsTests()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void GetCodigoEnum_PorNomeEPorDescricao_DesconhecidoLancaExcecao()
        {
            // Lookup accepts either the member name or its description ("Admitido A Exame" gives
            // AdmitidoExame); text matching neither throws ArgumentException.
            Assert.Equal(ResultadoMatricula.NaoTransita, Utils.GetCodigoEnum<ResultadoMatricula>("NaoTransita"));
            Assert.Equal(ResultadoMatricula.AdmitidoExame, Utils.GetCodigoEnum<ResultadoMatricula>("Admitido A Exame"));
            Assert.Equal(TipoFaltas.FJ, Utils.GetCodigoEnum<TipoFaltas>("Justificada"));
            Assert.Throws<ArgumentException>(() => Utils.GetCodigoEnum<ResultadoMatricula>("Desistiu"));
        }

        [Theory]
        [InlineData(8)]
        [InlineData(10)]
        [InlineData(13)]
        public void CalculaSituacao_FimDeCiclo_DaAprovadoOuNaoAprovado(int nivel)
        {
            // At levels 8, 10 and 13 a pass maps to 3 Aprovado and a fail to 4 Não Aprovado,
            // whereas level 11 maps aprovado to 1 Transita.
            AssertSituacao(3, "Aprovado", Utils.CalculaSituacao("transita", nivel));
            AssertSituacao(4, "Não Aprovado", Utils.CalculaSituacao("não transita", nivel));
        }

        [Fact]
        public void CalculaSituacao_12AnoERestantesNiveis_ENA()
        {
            // At level 16 a pass becomes 9 Concluiu and a fail 10, and N/A is 5 at both levels
            // tried, so the level, not the input's wording, picks the output text.
            AssertSituacao(9, "Concluiu", Utils.CalculaSituacao("transita", 16));
            Assert.Equal(10, Utils.CalculaSituacao("não aprovado", 16).Codigo);
            AssertSituacao(1, "Transita", Utils.CalculaSituacao("aprovado", 11));
            AssertSituacao(2, "Não Transita", Utils.CalculaSituacao("não aprovado", 11));
            AssertSituacao(12, "Não Admitido A Estágio", Utils.CalculaSituacao("não admitido a estágio", 11));
            AssertSituacao(5, "N/A", Utils.CalculaSituacao("N/A", 13));
            AssertSituacao(5, "N/A", Utils.CalculaSituacao("N/A", 16));
        }

        [Fact]
        public void CriaCSV_SemLinhasVazio_CabecalhoSoComConfig_DatasEColunasDeixadas()
        {
            // With headers on, a table with no rows still yields an empty string or list, not a
            // lone header line.
            Config.AddHeadersToCSV = true;
            Assert.Equal("", Utils.CriaCSV(Tabela(false)));
            Assert.Empty(Utils.CriaCSV2(Tabela(false)));

            // With argument 1, CriaCSV writes three of the four columns and CriaCSV2 two; without
            // it, four and three, so CriaCSV2 writes one fewer in both calls.
            Assert.Equal(Linhas("\"A\",\"B\",\"C\"", "\"1\",\"2024-09-10\",\"x\""), Utils.CriaCSV(Tabela(true), 1));
            Assert.Equal(new List<string> { "\"A\",\"B\"", "\"1\",\"2024-09-10\"" }, Utils.CriaCSV2(Tabela(true), 1));

            // Left false afterwards, the value the export tests also set.
            Config.AddHeadersToCSV = false;
            Assert.Equal(Linhas("\"1\",\"2024-09-10\",\"x\",\"y\""), Utils.CriaCSV(Tabela(true)));
            Assert.Equal(new List<string> { "\"1\",\"2024-09-10\",\"x\"" }, Utils.CriaCSV2(Tabela(true)));
        }

        [Fact]
        public void BuildIn_VazioOuNuloDaMenosUm()
        {
            // A null or empty list gives (-1), so a SQL in clause never comes out as in (), which
            // SQL rejects.
            Assert.Equal("(-1)", Utils.BuildIn(null));
            Assert.Equal("(-1)", Utils.BuildIn(new List<int>()));
            Assert.Equal("(3,5)", Utils.BuildIn(new[] { 3, 5 }));
        }

        [Fact]
        public void DaDataParaFicheiro_CatorzeDigitosDeAgora()
        {
            // The stamp keeps whole seconds only, so the lower bound sits one second back to allow
            // for the cut fraction.
            var antes = DateTime.Now.AddSeconds(-1);
            var data = DateTime.ParseExact(Utils.DaDataParaFicheiro(), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            Assert.InRange(data, antes, DateTime.Now);
        }

        [Fact]
        public void GetCSV_ConsultaQueFalha_DaVazio()
        {
            var pasta = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(pasta, "Regular.sql"), "create table T (x int); insert into T values (1);");
            Environment.SetEnvironmentVariable("INOVARMAIS_DATA", pasta);

            // Regular maps to Regular.sql; a query naming the missing column y makes SQLite fail,
            // and both helpers must then give empty output instead of an exception.
            Assert.Equal(Linhas("\"1\""), Utils.GetCSV(BdItem.Regular, "select x from T"));
            Assert.Equal("", Utils.GetCSV(BdItem.Regular, "select y from T"));
            Assert.Empty(Utils.GetCSV2(BdItem.Regular, "select y from T"));
        }

        private static DataTable Tabela(bool comLinha)
        {
            var dt = new DataTable();
            dt.Columns.Add("A", typeof(int));
            dt.Columns.Add("B", typeof(DateTime));
            dt.Columns.Add("C", typeof(string));
            dt.Columns.Add("D", typeof(string));
            if (comLinha)
            {
                // The time on the date and the spaces around x show the date cut to yyyy-MM-dd and
                // the text trimmed in the CSV.
                dt.Rows.Add(1, new DateTime(2024, 9, 10, 15, 30, 0), " x ", "y");
            }
            return dt;
        }

        private static string Linhas(params string[] linhas)
        {
            return string.Join("", Array.ConvertAll(linhas, l => l + Environment.NewLine));
        }

        private static void AssertSituacao(int codigo, string descricao, Situacao s)
        {
            Assert.Equal(codigo, s.Codigo);
            Assert.Equal(descricao, s.Descricao);
        }
    }
}
