/*
 * Gathers every export section for one school year from the regular and professional sources and
 * packages the sections as UTF-8 streams. GenerateAllInfoCSV runs the section builders and stores
 * each section's text in a FENLARAResult; pairs of regular and professional outputs are joined
 * line by line. Student and guardian keys are collected from the enrolment builders, and the
 * student and guardian sections are built from those keys. GenerateAllInfo turns the result into a
 * fixed, ordered list of streams.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using InovarMais.Core;

namespace selneLor
{
    public class GenerateFile
    {
        public const string Versao = "v12";

        public static FENLARAResult GenerateAllInfoCSV(int anoLetivo)
        {
            FENLARAResult fenlaraResult = new FENLARAResult();

            List<int> lAlunos = new List<int>();

            //Matriculas
            MatriculasRegular mr = new MatriculasRegular();
            MatriculasProfissional mp = new MatriculasProfissional();
            fenlaraResult.Matriculas = JoinStrings(mr.GetCSV(anoLetivo), mp.GetCSV(anoLetivo));

            // These key lists are read only after both enrolment GetCSV calls, and they are
            // deduplicated per source. Students from both sources are merged and deduplicated
            // again before the Alunos builder gets them.
            lAlunos.AddRange(mr.lPkAlunos.Distinct());
            List<int> lPKEE1 = mr.lPKEE.Distinct().ToList();
            lAlunos.AddRange(mp.lPkAlunos.Distinct());
            List<int> lPKEE2 = mp.lPKEE.Distinct().ToList();

            //Alunos
            Alunos alunos = new Alunos(lAlunos.Distinct().ToList());
            fenlaraResult.Alunos = alunos.GetCSV();

            //EE
            EncarregadosEducacao ee = new EncarregadosEducacao(lPKEE1);
            EncarregadosEducacaoPro ep = new EncarregadosEducacaoPro(lPKEE2);
            fenlaraResult.EncarregadosEducacao = JoinStrings(ee.GetCSV(), ep.GetCSV());

            //Professores
            Professores professores = new Professores();
            fenlaraResult.Professores = professores.GetCSV();

            FaltasRegular fr = new FaltasRegular();
            FaltasProfissional fp = new FaltasProfissional();
            // Each absence builder returns a list of lines; the two lists are concatenated and
            // then joined with newlines into one text.
            fenlaraResult.Assiduidade = JoinStrings((fr.GetCSV(anoLetivo).Concat(fp.GetCSV(anoLetivo))).ToArray());

            ClassificacoesRegular cr = new ClassificacoesRegular();
            ClassificacoesRegularIntercalares crr = new ClassificacoesRegularIntercalares();
            ClassificacoesProfissional cp = new ClassificacoesProfissional();
            fenlaraResult.AvaliacoesRegular = JoinStrings(cr.GetCSV(anoLetivo).ToArray());
            fenlaraResult.AvaliacoesRegularIntercalar = JoinStrings(crr.GetCSV(anoLetivo).ToArray());
            fenlaraResult.AvaliacoesProfissional = JoinStrings(cp.GetCSV(anoLetivo).ToArray());

            ClassificacoesProfissionalPorModulo mcp = new ClassificacoesProfissionalPorModulo();
            fenlaraResult.AvaliacoesPorModuloProfissional = JoinStrings(mcp.GetCSV(anoLetivo).ToArray());

            OfertaProfissional op = new OfertaProfissional();
            fenlaraResult.OfertasProfissional = op.GetCSV(anoLetivo);

            ProfessorDisciplinaRegular pdr = new ProfessorDisciplinaRegular();
            ProfessorDisciplinaProfissional pdp = new ProfessorDisciplinaProfissional();
            fenlaraResult.ProfessoresDisciplinas = JoinStrings((pdr.GetCSV(anoLetivo).Concat(pdp.GetCSV(anoLetivo))).ToArray());

            AssiduidadeRelativaRegular ar = new AssiduidadeRelativaRegular();
            AssiduidadeRelativaProfissional apr = new AssiduidadeRelativaProfissional();
            fenlaraResult.AssiduidadeRelativa = JoinStrings((ar.GetCSV(anoLetivo).Concat(apr.GetCSV(anoLetivo))).ToArray());


            return fenlaraResult;
        }

        public static List<MemoryStream> GenerateAllInfo(int anoLetivo)
        {
            //Result.
            FENLARAResult fenlaraResult = GenerateAllInfoCSV(anoLetivo);


            List<MemoryStream> lResult = new List<MemoryStream>();
            // The list always holds ten streams in this fixed order. A consumer that expects one
            // file per position depends on this order.
            lResult.Add(getStreamFromCSV(fenlaraResult.Matriculas));
            lResult.Add(getStreamFromCSV(fenlaraResult.Alunos));
            lResult.Add(getStreamFromCSV(fenlaraResult.EncarregadosEducacao));
            lResult.Add(getStreamFromCSV(fenlaraResult.Professores));
            lResult.Add(getStreamFromCSV(fenlaraResult.Assiduidade));
            // The three evaluation sections go into one stream in the order regular, professional,
            // intercalar, which differs from the order in which they were built.
            lResult.Add(getStreamFromCSV(new List<string>() { fenlaraResult.AvaliacoesRegular, fenlaraResult.AvaliacoesProfissional, fenlaraResult.AvaliacoesRegularIntercalar}));
            lResult.Add(getStreamFromCSV(fenlaraResult.AssiduidadeRelativa));
            lResult.Add(getStreamFromCSV(fenlaraResult.AvaliacoesPorModuloProfissional));
            lResult.Add(getStreamFromCSV(fenlaraResult.OfertasProfissional));
            lResult.Add(getStreamFromCSV(fenlaraResult.ProfessoresDisciplinas));


            return lResult;
        }



        /// <summary>
        /// Joins the parts with Environment.NewLine. An empty part still leaves its separator, so
        /// it produces a blank line.
        /// </summary>
        private static string JoinStrings(params string[] p)
        {
            return String.Join(Environment.NewLine, p);
        }

        private static MemoryStream getStreamFromCSV(List<string> csv)
        {
            // A null list is treated as empty, which yields an empty stream.
            if (csv == null)
            {
                csv = new List<string>();
            }
            return getStreamFromCSV(String.Join(Environment.NewLine, csv));
        }

        private static MemoryStream getStreamFromCSV(String csv)
        {
            if (csv == null)
            {
                csv = "";
            }

            // Encoding.UTF8.GetBytes writes no byte-order mark. The stream wraps the byte array
            // and starts at position 0.
            return new MemoryStream(Encoding.UTF8.GetBytes(csv));
        }
    }
}
