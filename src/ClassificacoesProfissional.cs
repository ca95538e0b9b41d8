/*
 * Collects final grades for professional-course students in one school year as CSV lines. GetCSV
 * checks that the database is reachable, then puts the per-subject grades from Utils.GetCSV2 ahead
 * of three extra lines (PAP, FCT and course average). These extra lines are produced for each
 * student whose course was concluded that year with a certificate date. RetornaAvaliacao assembles
 * them by hand as twenty quoted, comma-separated fields, laid out in the order of the column
 * aliases in GetSQL. The constructor stores the database prefix that both queries use.
 */
using InovarMais.Core;
using InovarMais.Core.Extensions.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace selneLor
{
    public class ClassificacoesProfissional
    {
        /// <summary>
        /// Database name plus ".dbo.", set once in the constructor.
        /// </summary>
        private string dbProf { get; set; }

        public ClassificacoesProfissional()
        {
            this.dbProf = SQL.GetBdName(Shared.BdItem.AlunosProf) + ".dbo.";
        }

        public List<string> GetCSV(int anoLetivo)
        {
            List<string> listaCSV = new List<string>();

            // An unreachable database returns the empty list before either query runs.
            if (!SQL.CanConnectTo(Shared.BdItem.AlunosProf))
            {
                return listaCSV;
            }

            // Resultado das avaliações das disciplinas
            List<string> listaAvalDis = Utils.GetCSV2(Shared.BdItem.AlunosProf, GetSQL(anoLetivo));

            // Resultado das avaliações PAP, FCT, Media Curso
            List<string> listaPapFctNC = GetCSV_AvaliacoesPAP_FCT_NC(anoLetivo);

            // Each source is added only when non-null and non-empty; subject grades always come
            // first.
            if (listaAvalDis != null && listaAvalDis.Any())
            {
                listaCSV.AddRange(listaAvalDis);
            }

            if (listaPapFctNC != null && listaPapFctNC.Any())
            {
                listaCSV.AddRange(listaPapFctNC);
            }

            return listaCSV;
        }

        private string GetSQL(int anoLetivo)
        {
            return $@"
select   
    distinct 'NF_' + cast(lM.PK_LinhaMatricula as varchar) 'ERPPK_AVALIACAO',  
    M.FK_Aluno 'ERPPK_ALUNO',  
    T.AnoLectivo 'ANO_LECTIVO_MATRICULA',  
    '' 'COD_PERIODO',  
    '' 'NOME_PERIODO', 
    'NF' 'COD_TIPO_AVALIACAO',  
    'Nota Final' 'NOME_TIPO_AVALIACAO',  
    'NF' 'COD_AVALIACAO',  
    'Nota Final' 'NOME_AVALIACAO',  
    (select convert(datetime,max(DataNota),102) from {this.dbProf}M_LinhaMatriculaModulo LMM Where LM.PK_LinhaMatricula = LMM.FK_LinhaMatricula) 'DATA_AVALIACAO',  
    'PROF_' + cast(D.PK_Disciplina as varchar) 'COD_DISCIPLINA',  
    d.NomeExtenso 'NOME_DISCIPLINA',  
    lm.ClassificacaoFinal 'RESULTADO_AVALIACAO',  
    1  'COD_RESULTADO_AVALIACAO',  
    'Passou' 'NOME_RESULTADO_AVALIACAO',  
    PT.FK_Professor 'ERPPK_PROF_AVALIACAO',  
    'N' 'AVALIACAO_OFICIAL',  
    ''  'OBS_AVALIACAO',  
    1 'NOTA_POSITIVA',  
    0 'NOTA_NEGATIVA' 
from {this.dbProf}M_Matricula M  
    join {this.dbProf}M_LinhaMatricula LM on LM.FK_Matricula = M.PK_Matricula  
    join {this.dbProf}M_OfertaTurno OT on OT.PK_OfertaTurno = lm.FK_OfertaTurno  
    join {this.dbProf}M_OfertaCurricular OC on Oc.PK_OfertaCurricular = OT.FK_OfertaCurricular  
    join {this.dbProf}M_Turma T on OC.FK_Turma = T.PK_Turma  
    join {this.dbProf}C_DistribuicaoCurricular DC on OC.FK_DistribuicaoCurricular = PK_DistribuicaoCurricular 
    join {this.dbProf}C_MatrizCurricular MC on MC.PK_MatrizCurricular = DC.FK_MatrizCurricular  
    join {this.dbProf}C_Disciplina D on D.PK_Disciplina = MC.FK_Disciplina  
    left join {this.dbProf}M_ProfessorTurno PT on PT.FK_OfertaTurno = OT.PK_OfertaTurno and PT.FK_Professor = (select top 1 FK_Professor from {this.dbProf}M_ProfessorTurno where FK_OfertaTurno = OT.PK_OfertaTurno order by Inicio desc)
    join (
        select FK_Disciplina, fk_aluno, min(PK_LinhaMatricula) pk_linhamatricula
        from {this.dbProf}M_Matricula M  
            join {this.dbProf}M_LinhaMatricula LM on LM.FK_Matricula = M.PK_Matricula  
            join {this.dbProf}M_OfertaTurno OT on OT.PK_OfertaTurno = lm.FK_OfertaTurno  
            join {this.dbProf}M_OfertaCurricular OC on Oc.PK_OfertaCurricular = OT.FK_OfertaCurricular  
            join {this.dbProf}M_Turma T on OC.FK_Turma = T.PK_Turma  
            join {this.dbProf}C_DistribuicaoCurricular DC on OC.FK_DistribuicaoCurricular = PK_DistribuicaoCurricular 
            join {this.dbProf}C_MatrizCurricular MC on MC.PK_MatrizCurricular = DC.FK_MatrizCurricular  
        where t.AnoLectivo = {anoLetivo} and ClassificacaoFinal > 0
        group by FK_Disciplina, fk_aluno) as GRP 
    on GRP.FK_Aluno = m.FK_Aluno and grp.FK_Disciplina = d.PK_Disciplina and grp.pk_linhamatricula = lm.PK_LinhaMatricula
    where t.AnoLectivo = {anoLetivo} and ClassificacaoFinal > 0";
        }

        private List<string> GetCSV_AvaliacoesPAP_FCT_NC(int anoLetivo)
        {
            // Only qualifications that have a DataCartaCurso and a conclusion year equal to
            // anoLetivo are selected.
            string strSQL =
                $@"
select PK_Habilitacao, pap, fct, MediaCurso, DataCartaCurso, AnoLectivoConclusao, M_Matricula.FK_Aluno 
from {this.dbProf}M_Habilitacao  
    join {this.dbProf}M_Matricula on PK_Matricula = FK_Matricula
where DataCartaCurso is not null AND AnoLectivoConclusao = {anoLetivo} ";

            // Obtém as informações dos alunos
            DataTable dtAlunos = SQL.Q(Shared.BdItem.AlunosProf, strSQL, SQL.EmptyParam);

            if (dtAlunos.Rows.Count == 0)
            {
                return new List<string>();
            }

            List<string> listaCSV = new List<string>();

            // Cria uma instância de cada tipo de avaliação para alunos já a concluir o curso
            foreach (DataRow row in dtAlunos.Rows)
            {
                // Three lines per concluding student, in PAP, FCT, NC order, so n students give 3n
                // lines.
                listaCSV.Add(this.RetornaAvaliacao("PAP", "PAP", row));
                listaCSV.Add(this.RetornaAvaliacao("FCT", "FCT", row));
                listaCSV.Add(this.RetornaAvaliacao("NC", "Nota Curso", row));
            }

            return listaCSV;
        }

        private string RetornaAvaliacao(string CodAvaliacao, string DescricaoAvaliacao, DataRow dr)
        {
            ArrayList values = new ArrayList();
            // Only "Nota Curso" reads a differently named column, MediaCurso; PAP and FCT read the
            // column named by their code.
            string campoAvaliacao = (DescricaoAvaliacao == "Nota Curso") ? "MediaCurso" : CodAvaliacao;

            // The key joins the code and the habilitation key, e.g. PAP with PK_Habilitacao 8
            // gives "PAP_8"; Try is given 0 as the default.
            values.Add("\"" + CodAvaliacao + "_" + dr.Try("PK_Habilitacao", 0).ToString() + "\"");
            values.Add("\"" + dr.Try<string>("FK_Aluno", "") + "\"");
            values.Add("\"" + dr.Try("AnoLectivoConclusao") + "\"");
            values.Add("\"\"");
            values.Add("\"\"");
            // A fixed internal-classification type, unlike the 'NF' type of the subject grades.
            values.Add("\"CI\"");
            values.Add("\"Classificação Interna\"");
            values.Add("\"" + CodAvaliacao + "\"");
            values.Add("\"" + DescricaoAvaliacao + "\"");
            // The date is written as yyyy-MM-dd text.
            values.Add("\"" + dr.Try<DateTime>("DataCartaCurso").ToString("yyyy-MM-dd") + "\"");
            values.Add("\"\"");
            values.Add("\"\"");
            // This thirteenth field lines up with RESULTADO_AVALIACAO in the subject query.
            values.Add("\"" + dr.Try(campoAvaliacao, 0).ToString() + "\"");
            values.Add("\"1\"");
            values.Add("\"Passou\"");
            values.Add("\"\"");
            values.Add("\"N\"");
            values.Add("\"\"");
            values.Add("\"\"");
            values.Add("\"\"");

            // Fields are joined with commas in list order; changing that order shifts every
            // following column.
            return string.Join(",", values.ToArray());
        }
    }
}
