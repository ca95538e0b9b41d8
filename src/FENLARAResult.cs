/*
 * Holds one string per export category, covering students, teachers, guardians, enrolments,
 * grades, offers and attendance. Every property starts as an empty string rather than null, so a
 * category that was never assigned reads as empty.
 */
using System;

namespace selneLor
{
    public class FENLARAResult
    {
        public String Alunos { get; set; } = "";
        public String Professores { get; set; } = "";
        public String EncarregadosEducacao { get; set; } = "";
        public String Matriculas { get; set; } = "";
        public String AvaliacoesRegular { get; set; } = "";
        public String AvaliacoesRegularIntercalar { get; set; } = "";
        public String AvaliacoesProfissional { get; set; } = "";
        public String AvaliacoesPorModuloProfissional { get; set; } = "";
        public String OfertasProfissional { get; set; } = "";
        public String ProfessoresDisciplinas { get; set; } = "";
        public String Assiduidade { get; set; } = "";
        public String AssiduidadeRelativa { get; set; } = "";
    }
}
