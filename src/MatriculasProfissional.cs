/*
 * Builds a CSV of enrolments from the professional-course migration database (MIG1) for one school
 * year, and records the student and guardian keys of each exported row. GetCSV checks that the
 * database is reachable and works out the current school year from today's month. It then runs the
 * query text built by GetSQL, fills lPkAlunos and lPKEE from the result, and hands the table to
 * Utils.CriaCSV. The lists are rebuilt only on calls that return rows, so callers read them after
 * GetCSV.
 */
using InovarMais.Core;
using InovarMais.Core.Shared;
using InovarMais.Core.Extensions.Data;
using System.Collections.Generic;
using System.Data;

namespace selneLor
{
    public class MatriculasProfissional
    {
        /// <summary>
        /// Student keys of the last exported result, one per row in row order, with 0 where the
        /// value did not parse.
        /// </summary>
        public List<int> lPkAlunos = new List<int>();
        /// <summary>
        /// Guardian keys taken from ERPPK_EE, kept parallel to lPkAlunos.
        /// </summary>
        public List<int> lPKEE = new List<int>();
        public string GetCSV(int anoLetivo)
        {
            // An unreachable database yields an empty string, and both key lists keep their
            // previous contents.
            if (!SQL.CanConnectTo(BdItem.MIG1))
            {
                return "";
            }
            // The school year starts after August: months 9 to 12 of year Y give Y, and months 1
            // to 8 give Y - 1. The query uses this value to report results of the running year as
            // N/A.
            var anoLetivoAtual = System.DateTime.Now.Month > 8 ? System.DateTime.Now.Year : System.DateTime.Now.Year - 1;
            var result = SQL.Q(BdItem.MIG1, GetSQL(anoLetivo, anoLetivoAtual), SQL.EmptyParam);

            // A year with no enrolments also returns before the lists are cleared.
            if (result.Rows.Count == 0)
            {
                return "";
            }

            
            lPkAlunos.Clear();
            lPKEE.Clear();
            foreach (DataRow row in result.Rows)
            {
                int pk = 0;
                // The prefix is stripped before parsing, so "PROF_42" gives 42. A value with no
                // prefix parses as it is. An unparsable value adds 0, so the list stays aligned
                // with the rows.
                int.TryParse(row["ERPPK_ALUNO"].ToString().Replace("PROF_", ""), out pk);
                lPkAlunos.Add(pk);

                int pkEE = 0;
                // ERPPK_EE is built as 'PROF_' + key in the query, so stripping the prefix
                // recovers the numeric guardian key. An empty value gives 0.
                int.TryParse(row["ERPPK_EE"].ToString().Replace("PROF_", ""), out pkEE);
                lPKEE.Add(pkEE);
            }
            return Utils.CriaCSV(result, 0);
        }
        /// <summary>
        /// Returns the enrolment query for anoLetivo. anoLetivoAtual only decides whether results
        /// read N/A. Tables are qualified with the MIG1 and MIG9 database names, so one statement
        /// reads both databases.
        /// </summary>
        public string GetSQL(int anoLetivo, int anoLetivoAtual)
        {
		    var dbMigracaoProf = SQL.GetBdName(BdItem.MIG1) + ".dbo.";
		    var dbMigracaoIdent = SQL.GetBdName(BdItem.MIG9) + ".dbo.";		
		    // LMS and LMT pick, for each enrolment, the lowest situation and the lowest shift
		    // offer among lines whose situation is not 5. The inner joins drop an enrolment that
		    // has no such line. The result text prefers the averbamento, then N/A for the current
		    // year, then Concluiu for FK_Ano 16, and Transita otherwise. CICLO spans AnoLectivo +
		    // 14 - FK_Ano to AnoLectivo + 17 - FK_Ano, so 2020 with FK_Ano 15 gives 2019-2022.
		    // ESCGlobal is one row joined to every row; its code and name win when they are not
		    // null.
		    return $@"
select distinct 
    'PROF_' + cast(m.pk_matricula as varchar) ERPPK_MATRICULA, 
    m.FK_Aluno ERPPK_ALUNO, 
    t.AnoLectivo ANO_LECTIVO_MATRICULA, 
    s.Abreviatura COD_STATUS_MATRICULA, 
    s.Descricao NOME_STATUS_MATRICULA, 
    m.DataMatricula DATA_STATUS_MATRICULA, 
    '' COD_RESULTADO_MATRICULA, 
    CASE WHEN averb.Averbamento IS NOT NULL THEN averb.Averbamento 
    WHEN {anoLetivo} = {anoLetivoAtual} then 'N/A' 
	When t.FK_Ano  = 16 THEN 'Concluiu' 
	WHEN t.FK_Ano  <> 16 THEN  'Transita'
    ELSE 'N/A' END as NOME_RESULTADO_MATRICULA,
    '' DATA_RESULTADO_MATRICULA, 
    isnull(ESCGlobal.CodigoEscola, ESC.CodigoEscola) COD_AGRUPAMENTO, 
    isnull(ESCGlobal.NomeEscola, ESC.NomeEscola) NOME_AGRUPAMENTO, 
    ESC.CodigoEscola COD_ESCOLA, 
    ESC.NomeEscola NOME_ESCOLA,  
    'PROF_' + cast(t.PK_Turma as varchar) COD_TURMA, 
    cast(anEsc.designacao as varchar) + 'º Ano ' + cast(t.Designacao as varchar) NOME_TURMA, 
    anesc.PK_NomeAnoEscolar COD_NIVEL_ESCOLAR, 
    anesc.Designacao NOME_NIVEL_ESCOLAR, 
    C.FK_NivelEnsino COD_NIVEL_ESCOLAR_GRUPO, 
    case anEsc.FK_NivelEnsino WHEN 5 THEN 'SEC' ELSE cast(anEsc.FK_NivelEnsino as varchar) + 'º Ciclo' END NOME_NIVEL_ESCOLAR_GRUPO, 
    'PROF_' + cast(c.PK_Curso as varchar) COD_CURSO, 
    c.Nome NOME_CURSO, 
    isnull(M.EscalaoAse, '--') COD_ASE, 
    isnull(M.EscalaoAse, '--') NOME_ASE, 
    '' DATA_INICIO_ASE, '' VALOR_RENDIMENTO, '' VALOR_HABITACAO, '' VALOR_DESPESAS_SAUDE, 
    i.NElementosAgregado NR_PESSOAS_AGREGADO, 
    'N' TEM_ENSINO_ARTICULADO, 
    CASE ISNULL(m.TemComputador, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_COMPUTADOR, 
    CASE ISNULL(m.TemInternet, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_INTERNET, 
    CASE ISNULL(m.UsaTransporte, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_TRANSPORTE_ESCOLAR, 
    CASE ISNULL(m.AutorizaSairLivre, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_LIVRE, 
    CASE ISNULL(m.AutorizaSairAlmoco, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_ALMOCO, 
    CASE ISNULL(m.AutorizaSairTempo, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_ULT_TEMPO, 
    'PROF_' + cast(m.EncarregadoEducacao as varchar) ERPPK_EE,
	CASE ISNULL(m.AlunoComNEE, 0) WHEN 1 THEN 'S' ELSE 'N' END NEE, 
	CASE ISNULL(m.AlunoCEI, 0) WHEN 1 THEN 'S' ELSE 'N' END CEI,
	m.NumeroOrdemTurma NUMERO_NA_TURMA,
    cast(Anolectivo + (14 - FK_Ano) as varchar) + '-' + cast(Anolectivo + (17 - FK_Ano) as varchar) CICLO,
CASE ISNULL(m.CodigoMISI_Nee, 0) WHEN 1 THEN 'S' WHEN 2 THEN 'N/A' ELSE 'N' END REDUZ_TURMA,
'N' as TURMA_PIEF
    from {dbMigracaoProf}M_Matricula M 
    join (select FK_Matricula, min(FK_SituacaoMatricula) FK_SituacaoMatricula
        from {dbMigracaoProf}M_LinhaMatricula
        where FK_SituacaoMatricula <> 5
        group by FK_Matricula) LMS on LMS.FK_Matricula = PK_Matricula
    join (select FK_Matricula, min(Fk_OfertaTurno) Fk_OfertaTurno
        from {dbMigracaoProf}M_LinhaMatricula
        where FK_SituacaoMatricula <> 5
        group by FK_Matricula) LMT on LMT.FK_Matricula = PK_Matricula
    left join {dbMigracaoProf}D_Averbamento averb on pk_averbamento = M.fk_averbamento
    join {dbMigracaoProf}M_OfertaTurno on PK_OfertaTurno = LMT.FK_OfertaTurno
    join {dbMigracaoProf}M_OfertaCurricular on PK_OfertaCurricular = FK_OfertaCurricular 
    join {dbMigracaoProf}M_Turma T on PK_Turma = FK_Turma 
    join {dbMigracaoProf}C_DistribuicaoCurricular on PK_DistribuicaoCurricular = FK_DistribuicaoCurricular 
    join {dbMigracaoProf}C_MatrizCurricular on PK_MatrizCurricular = FK_MatrizCurricular 
    join {dbMigracaoProf}C_Curso C on PK_Curso = FK_Curso 
    join {dbMigracaoProf}D_SituacaoMatricula s on PK_SituacaoMatricula = LMS.FK_SituacaoMatricula
    join {dbMigracaoIdent}I_IdentAluno I on PK_IdentAluno = m.FK_Aluno 
    join {dbMigracaoProf}D_NomeAnoEscolar anEsc on anEsc.PK_NomeAnoEscolar = t.FK_Ano 
    join {dbMigracaoIdent}D_EscolasAgrupamento ESC on T.FK_EscolaAgrupamento = PK_EscolaAgrupamento
    join (select top 1 * from {dbMigracaoIdent}D_ESCOLA) AS ESCGlobal ON 1 = 1 
where t.AnoLectivo = {anoLetivo}";
        }
    }
}
