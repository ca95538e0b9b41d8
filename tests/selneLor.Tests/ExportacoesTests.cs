/*
 * Runs each export class against the sample SQL scripts and checks chosen fields of the CSV it
 * returns. xUnit runs the constructor again for every test. It resets the process-wide culture,
 * the Config switches and INOVARMAIS_DATA, so the variable points at the sample folder. A test
 * that needs other data copies the scripts to a temporary folder with CopiaSem or CopiaCom and
 * points the variable there until the next test starts. Linhas, Linha and Campos turn the quoted
 * CSV text into field arrays, so assertions can pick fields by index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace selneLor.Tests
{
    // Cada exportação sobre as bases de exemplo (example/data), ano letivo 2024.
    public class ExportacoesTests
    {
        /// <summary>
        /// Five ".." steps climb from the build output, laid out as
        /// bin/&lt;configuration&gt;/&lt;framework&gt; under the test project, back to the folder
        /// that holds tests and example; another output layout would point elsewhere.
        /// </summary>
        private static readonly string Dados = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../example/data"));

        /// <summary>
        /// Every setting here is static and outlives a test, so each one is restored. Invariant
        /// culture keeps dates and decimals in one format on any machine. With no header line,
        /// every CSV line is a data row for Linhas. The variable undoes any redirect an earlier
        /// test made.
        /// </summary>
        public ExportacoesTests()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Config.AddHeadersToCSV = false;
            Config.DataTransformer = null;
            Environment.SetEnvironmentVariable("INOVARMAIS_DATA", Dados);
        }

        [Fact]
        public void GenerateAllInfo_PreencheTudoComDadosRegularesEProfissionais()
        {
            var r = GenerateFile.GenerateAllInfoCSV(2024);

            // The cast to string means every public property of FENLARAResult must be a string; a
            // property of any other type throws InvalidCastException inside the check.
            Assert.All(typeof(FENLARAResult).GetProperties(), p => Assert.NotEmpty((string)p.GetValue(r)));
            // Each of these five combined exports must hold rows from both sources, told apart by
            // the REG_ and PROF_ key prefixes.
            foreach (var csv in new[] { r.Matriculas, r.EncarregadosEducacao, r.Assiduidade, r.ProfessoresDisciplinas, r.AssiduidadeRelativa })
            {
                Assert.Contains("\"REG_1\"", csv);
                Assert.Contains("\"PROF_1\"", csv);
            }
            // Ids 1 to 6, in order, are the regular ids 1–4 and the professional ids 5–6 that the
            // matrícula tests below expect to be collected.
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, Linhas(r.Alunos).Select(l => l[0]));

            var ficheiros = GenerateFile.GenerateAllInfo(2024);
            // Ten items come back; item 5 must equal the three assessment CSVs joined with
            // NewLine, read back from its UTF-8 bytes.
            Assert.Equal(10, ficheiros.Count);
            Assert.Equal(string.Join(Environment.NewLine, r.AvaliacoesRegular, r.AvaliacoesProfissional, r.AvaliacoesRegularIntercalar),
                Encoding.UTF8.GetString(ficheiros[5].ToArray()));
        }

        [Fact]
        public void MatriculasRegular_ResultadoCalculado_TurmaPIEF_EIdsRecolhidos()
        {
            var mr = new MatriculasRegular();
            var linhas = Linhas(mr.GetCSV(2024));

            // Fields 6 and 7 hold the code and text of the result as CalculaSituacao gives them (3
            // Aprovado, 9 Concluiu, 5 N/A, 4 Não Aprovado); field 41 is an S/N flag.
            Assert.Equal(new[] { "3", "Aprovado", "N" }, Campos(Linha(linhas, "REG_1"), 6, 7, 41));
            Assert.Equal(new[] { "9", "Concluiu", "N" }, Campos(Linha(linhas, "REG_2"), 6, 7, 41));
            Assert.Equal(new[] { "5", "N/A", "N" }, Campos(Linha(linhas, "REG_3"), 6, 7, 41));
            Assert.Equal(new[] { "4", "Não Aprovado", "S" }, Campos(Linha(linhas, "REG_4"), 6, 7, 41));
            // The id lists are filled while GetCSV runs, so they are read only after it; lPKEE
            // keeps one entry per row, duplicates included (1, 2, 1, 2).
            Assert.Equal(new[] { 1, 2, 3, 4 }, mr.lPkAlunos);
            Assert.Equal(new[] { 1, 2, 1, 2 }, mr.lPKEE);
        }

        [Fact]
        public void MatriculasProfissional_ConcluiuEAverbamento_VazioSemBaseProfissional()
        {
            var mp = new MatriculasProfissional();
            var linhas = Linhas(mp.GetCSV(2024));

            Assert.Equal("Concluiu", Linha(linhas, "PROF_1")[7]);
            Assert.Equal("Transferido", Linha(linhas, "PROF_2")[7]);
            Assert.Equal(new[] { 5, 6 }, mp.lPkAlunos);
            Assert.Equal(new[] { 1, 2 }, mp.lPKEE);

            // With Profissional.sql absent the export must return an empty string rather than
            // throw.
            Environment.SetEnvironmentVariable("INOVARMAIS_DATA", CopiaSem("Profissional.sql"));
            Assert.Equal("", new MatriculasProfissional().GetCSV(2024));
        }

        [Fact]
        public void Alunos_SoOsIdsDados_EPassaPeloDataTransformer()
        {
            // Ids given as 5, 1 still come out as 1 then 5, so the output order does not follow
            // the list.
            Assert.Equal(new[] { "1", "5" }, Linhas(new Alunos(new List<int> { 5, 1 }).GetCSV()).Select(l => l[0]));

            string nome = null;
            int linhasRecebidas = 0;
            // The transformer is handed the table and the export name, and the table it returns is
            // what gets written, here one column and one row.
            Config.DataTransformer = (dt, n) =>
            {
                nome = n;
                linhasRecebidas = dt.Rows.Count;
                var t = new DataTable();
                t.Columns.Add("X");
                t.Rows.Add("transformado");
                return t;
            };
            // One quoted field and one NewLine, since headers are off; the 3 rows received match
            // the three ids asked for.
            Assert.Equal("\"transformado\"" + Environment.NewLine, new Alunos(new List<int> { 2, 3, 4 }).GetCSV());
            Assert.Equal("Alunos", nome);
            Assert.Equal(3, linhasRecebidas);
        }

        [Fact]
        public void EncarregadosEducacao_ChavesEParentesco()
        {
            var reg = Linhas(new EncarregadosEducacao(new List<int> { 1 }).GetCSV());
            var pro = Linhas(new EncarregadosEducacaoPro(new List<int> { 2 }).GetCSV());

            Assert.Equal(new[] { "REG_1", "Maria Silva", "Mãe", "F" }, Campos(Assert.Single(reg), 0, 1, 3, 4));
            Assert.Equal(new[] { "PROF_2", "Carlos Pinto", "Tio", "M" }, Campos(Assert.Single(pro), 0, 1, 3, 4));

            // The same update goes into both scripts so it holds whichever database each guardian
            // export reads; both must then give field 6 as 76 and field 7 as its description.
            Environment.SetEnvironmentVariable("INOVARMAIS_DATA", CopiaCom("update D_EncarregadoEducacao set FK_Naturalidade = 76 where PK_EncarregadoEducacao = 1;", "Regular.sql", "Profissional.sql"));
            Assert.Equal(new[] { "76", "Brasileira" }, Campos(Assert.Single(Linhas(new EncarregadosEducacao(new List<int> { 1 }).GetCSV())), 6, 7));
            Assert.Equal(new[] { "76", "Brasileira" }, Campos(Assert.Single(Linhas(new EncarregadosEducacaoPro(new List<int> { 1 }).GetCSV())), 6, 7));
        }

        [Fact]
        public void Professores_HabilitacaoMaisAlta_ESemPessoalOGrupo()
        {
            var linhas = Linhas(new Professores().GetCSV());

            // Every row has 24 fields, and fields 14 and 15 are a qualification code and name;
            // teacher 3 has none, so both are empty.
            Assert.All(linhas, l => Assert.Equal(24, l.Length));
            Assert.Equal(new[] { "5", "Doutoramento", "F" }, Campos(Linha(linhas, "1"), 14, 15, 3));
            Assert.Equal(new[] { "8", "Secundário", "M" }, Campos(Linha(linhas, "2"), 14, 15, 3));
            Assert.Equal(new[] { "", "", "M" }, Campos(Linha(linhas, "3"), 14, 15, 3));

            // Without Pessoal.sql all three teachers still appear with 24 fields; teacher 1 loses
            // field 3 (F before) while field 23 still gives 300.
            Environment.SetEnvironmentVariable("INOVARMAIS_DATA", CopiaSem("Pessoal.sql"));
            linhas = Linhas(new Professores().GetCSV());
            Assert.Equal(new[] { "1", "2", "3" }, linhas.Select(l => l[0]));
            Assert.Equal(new[] { "Rita Sousa", "", "300" }, Campos(Linha(linhas, "1"), 1, 3, 23));
            Assert.All(linhas, l => Assert.Equal(24, l.Length));
        }

        [Fact]
        public void Faltas_TipoPelaDescricao_HoraProfissionalPeloTempo()
        {
            var reg = Linhas(new FaltasRegular().GetCSV(2024));
            var pro = Linhas(new FaltasProfissional().GetCSV(2024));

            Assert.Equal(new[] { "08:15", "1", "Injustificada" }, Campos(Linha(reg, "REG_1"), 6, 7, 8));
            Assert.Equal(new[] { "10:20", "4", "Justificada" }, Campos(Linha(reg, "REG_2"), 6, 7, 8));
            Assert.Equal(new[] { "09:00", "2", "Material" }, Campos(Linha(reg, "REG_3"), 6, 7, 8));
            Assert.Equal(new[] { "09:45", "1", "Injustificada" }, Campos(Linha(pro, "PROF_1"), 6, 7, 8));
            Assert.Equal(new[] { "11:15", "3", "Disciplinar" }, Campos(Linha(pro, "PROF_2"), 6, 7, 8));

            // After the patch, sorting and comparing the whole key list checks that a third row,
            // PROF_3, appears and that turno 1's two teachers do not double any row.
            Environment.SetEnvironmentVariable("INOVARMAIS_DATA", CopiaCom(TurnosComDoisOuNenhumProfessor, "Profissional.sql"));
            pro = Linhas(new FaltasProfissional().GetCSV(2024));
            Assert.Equal(new[] { "PROF_1", "PROF_2", "PROF_3" }, pro.Select(l => l[0]).OrderBy(c => c));
        }

        [Fact]
        public void ClassificacoesRegular_ExamesCIFCFPeriodos_EIntercalares()
        {
            var linhas = Linhas(new ClassificacoesRegular().GetCSV(2024));

            var exames = linhas.Where(l => l[5] == "EX").Select(l => string.Join("|", Campos(l, 0, 1, 10, 12, 14))).ToList();
            Assert.Equal(new[] { "EX1F_1|1|REG_2|4|Passou", "EX1F_1|2|REG_1|15|Passou", "EX1F_2|2|REG_2|8|Reprovou", "EX2F_2|2|REG_2|12|Passou" }, exames);
            Assert.Equal(new[] { "16", "9" }, new[] { Linha(linhas, "CIF_2")[12], Linha(linhas, "CIF_3")[12] });
            Assert.Equal(new[] { "16", "10" }, new[] { Linha(linhas, "CF_2")[12], Linha(linhas, "CF_3")[12] });
            Assert.Equal(new[] { "1P_1", "1P_2", "1P_3", "2P_1", "2P_2", "3P_1", "3P_2", "3P_3" }, linhas.Where(l => l[5] == "CI").Select(l => l[0]));
            Assert.Equal(new[] { "P1", "2024-12-13", "15", "", "" }, Campos(Linha(linhas, "1P_2"), 3, 9, 12, 13, 14));
            Assert.Equal(new[] { "P3", "2025-06-20", "9", "0", "Reprovou" }, Campos(Linha(linhas, "3P_3"), 3, 9, 12, 13, 14));
            Assert.Equal(new[] { "1", "Passou" }, Campos(Linha(linhas, "3P_1"), 13, 14));

            var intercalares = Linhas(new ClassificacoesRegularIntercalares().GetCSV(2024));
            Assert.Equal(new[] { "P1I1|3", "P2I1|4" }, intercalares.Select(l => l[3] + "|" + l[12]));

            // The patch adds two M_OfertaProfessor rows and removes those of FK_OfertaTurno 3.
            // Field 15 then reads 1 on the _2 rows and is empty on the _3 rows. The exam rows and
            // the two intercalar rows stay as before, so the extra links add no duplicate rows.
            Environment.SetEnvironmentVariable("INOVARMAIS_DATA", CopiaCom("insert into M_OfertaProfessor values (1, 2), (2, 2); delete from M_OfertaProfessor where FK_OfertaTurno = 3;", "Regular.sql"));
            linhas = Linhas(new ClassificacoesRegular().GetCSV(2024));
            Assert.Equal(new[] { "1", "", "1", "", "1", "" }, new[] { "CIF_2", "CIF_3", "CF_2", "CF_3", "1P_2", "1P_3" }.Select(k => Linha(linhas, k)[15]));
            Assert.Equal(exames, linhas.Where(l => l[5] == "EX").Select(l => string.Join("|", Campos(l, 0, 1, 10, 12, 14))));
            Assert.Equal(2, Linhas(new ClassificacoesRegularIntercalares().GetCSV(2024)).Count);
        }

        [Fact]
        public void ClassificacoesProfissional_NFPAPFCTNC_EModulosComOProfessorDaData()
        {
            var linhas = Linhas(new ClassificacoesProfissional().GetCSV(2024));

            Assert.Equal(new[] { "NF_2", "PAP_1", "FCT_1", "NC_1" }, linhas.Select(l => l[0]));
            Assert.Equal(new[] { "5", "2025-05-10", "PROF_2", "15", "3" }, Campos(Linha(linhas, "NF_2"), 1, 9, 10, 12, 15));
            Assert.Equal(new[] { "5", "2024", "2025-07-20", "17" }, Campos(Linha(linhas, "PAP_1"), 1, 2, 9, 12));
            Assert.Equal("18", Linha(linhas, "FCT_1")[12]);
            Assert.Equal(new[] { "Nota Curso", "16" }, Campos(Linha(linhas, "NC_1"), 8, 12));

            var modulos = Linhas(new ClassificacoesProfissionalPorModulo().GetCSV(2024));
            Assert.Equal(new[] { "NFM_1|0801|1|14", "NFM_2|0802|2|12", "NFM_3|0803|3|15" },
                modulos.Select(l => string.Join("|", Campos(l, 0, 6, 9, 10))));

            Environment.SetEnvironmentVariable("INOVARMAIS_DATA", CopiaCom(TurnosComDoisOuNenhumProfessor, "Profissional.sql"));
            Assert.Equal(new[] { "14", "2" }, Campos(Linha(Linhas(new ClassificacoesProfissional().GetCSV(2024)), "NF_1"), 12, 15));
        }

        [Fact]
        public void OfertaProfessorDisciplinaEAssiduidadeRelativa()
        {
            var oferta = Linhas(new OfertaProfissional().GetCSV(2024));
            Assert.Equal(new[] { "0801|12", "0802|12", "0803|12", "0801|10" }, oferta.Select(l => l[7] + "|" + l[10]));

            Assert.Equal(new[] { "1|REG_1|REG_1", "1|REG_2|REG_1", "2|REG_2|REG_2", "2|REG_3|REG_1", "1|REG_4|REG_1" },
                Linhas(new ProfessorDisciplinaRegular().GetCSV(2024)).Select(l => string.Join("|", l)));
            Assert.Equal(new[] { "1|PROF_1|PROF_1", "2|PROF_1|PROF_1", "3|PROF_1|PROF_2", "2|PROF_2|PROF_1" },
                Linhas(new ProfessorDisciplinaProfissional().GetCSV(2024)).Select(l => string.Join("|", l)));

            Assert.Equal(new[] { "1|REG_1|2|1P", "2|REG_2|1|1P", "1|REG_1|1|2P", "1|REG_1|1|3P" },
                Linhas(new AssiduidadeRelativaRegular().GetCSV(2024)).Select(l => string.Join("|", Campos(l, 0, 1, 5, 6))));
            Assert.Equal(new[] { "5|PROF_1|1|1P", "5|PROF_1|2|2P", "5|PROF_1|1|3P" },
                Linhas(new AssiduidadeRelativaProfissional().GetCSV(2024)).Select(l => string.Join("|", Campos(l, 0, 1, 5, 6))));
        }

        // O turno 1 (professores 1 e 2) passa a ter nota final e uma falta; o turno 3 fica sem professor.
        private const string TurnosComDoisOuNenhumProfessor = @"update M_LinhaMatricula set ClassificacaoFinal = 14 where PK_LinhaMatricula = 1;
insert into M_LinhaMatriculaFalta values (3, 1, '2024-10-20'); insert into M_TempoTipoFalta values (3, 1, 1);
delete from M_ProfessorTurno where FK_OfertaTurno = 3;";

        private static List<string[]> Linhas(string csv)
        {
            // Splits on NewLine, the separator the exports use; the trailing empty piece is
            // dropped by the overload below.
            return Linhas(csv.Split(Environment.NewLine).ToList());
        }

        private static List<string[]> Linhas(List<string> csv)
        {
            // Drops the outer quotes and splits on "," between fields, so every field must be
            // quoted: "1","x" gives [1, x], and "" gives one empty field.
            return csv.Where(l => l != "").Select(l => l.Substring(1, l.Length - 2).Split("\",\"")).ToList();
        }

        private static string[] Linha(List<string[]> linhas, string chave)
        {
            // Fails the test if the key is missing or appears more than once.
            return Assert.Single(linhas, l => l[0] == chave);
        }

        private static string[] Campos(string[] linha, params int[] indices)
        {
            return indices.Select(i => linha[i]).ToArray();
        }

        private static string CopiaSem(string script)
        {
            // Each call makes a new temporary folder, so the scripts get a new full path and the
            // loader's cache, keyed on path and write time, loads them afresh; null copies every
            // script.
            var pasta = Directory.CreateTempSubdirectory().FullName;
            foreach (var ficheiro in Directory.GetFiles(Dados, "*.sql").Where(f => Path.GetFileName(f) != script))
            {
                File.Copy(ficheiro, Path.Combine(pasta, Path.GetFileName(ficheiro)));
            }
            return pasta;
        }

        private static string CopiaCom(string sql, params string[] scripts)
        {
            var pasta = CopiaSem(null);
            foreach (var script in scripts)
            {
                // The patch goes after a NewLine so it starts on its own line and runs after the
                // script's own statements when loaded.
                File.AppendAllText(Path.Combine(pasta, script), Environment.NewLine + sql);
            }
            return pasta;
        }
    }
}
