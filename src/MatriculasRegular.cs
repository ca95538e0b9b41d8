/*
 * Builds the CSV of regular-education enrolments for one school year from the MIG2 migration
 * database, joined with tables in MIG9 and MIG10. GetCSV runs the query from GetSQL. It then
 * rewrites each row's result code and text through Utils.CalculaSituacao and marks rows whose
 * class appears in GetIdsTurmasPIEF. It also records student and guardian keys in lPkAlunos and
 * lPKEE before passing the table to Utils.CriaCSV.
 */
using InovarMais.Core;
using InovarMais.Core.Shared;
using System.Collections.Generic;
using System.Data;
using InovarMais.Core.Extensions.Data;
using System;

namespace selneLor
{
    public class MatriculasRegular
    {
        /// <summary>
        /// Student keys of the last export, one per row in row order, with 0 where parsing fails.
        /// </summary>
        public List<int> lPkAlunos;
        /// <summary>
        /// Guardian keys, kept parallel to lPkAlunos.
        /// </summary>
        public List<int> lPKEE;
        public MatriculasRegular()
        {
            this.lPkAlunos = new List<int>();
            this.lPKEE = new List<int>();
        }
        public string GetCSV(int anoLetivo)
        {
            var result = SQL.Q(BdItem.MIG2, GetSQL(anoLetivo), SQL.EmptyParam);

            // An empty year returns an empty string and leaves both lists as they were.
            if (result.Rows.Count == 0)
            {
                return "";
            }

            // Fetched once per call and checked against every row below.
            var lTurmasPIEF = GetIdsTurmasPIEF(anoLetivo);

            lPkAlunos.Clear();
            lPKEE.Clear();
            // The two result columns and TURMA_PIEF are overwritten per row below. They are made
            // writable, and the result columns accept up to 50 characters for the computed code
            // and text.
            result.Columns["COD_RESULTADO_MATRICULA"].ReadOnly = false;
            result.Columns["NOME_RESULTADO_MATRICULA"].ReadOnly = false;
            result.Columns["COD_RESULTADO_MATRICULA"].MaxLength = 50;
            result.Columns["NOME_RESULTADO_MATRICULA"].MaxLength = 50;
            result.Columns["TURMA_PIEF"].ReadOnly = false;

            foreach (DataRow row in result.Rows)
            {
                int idAnoEscolar = 0;
                // COD_NIVEL_ESCOLAR_GRUPO comes from m.fk_nivel. A null or non-numeric value
                // leaves 0, which is passed on to CalculaSituacao.
                int.TryParse(row["COD_NIVEL_ESCOLAR_GRUPO"].ToString(), out idAnoEscolar);


                var txtSituacao = row["NOME_RESULTADO_MATRICULA"].ToString().Trim();
                // The query already turns null or empty evaluations into N/A. A value made only of
                // spaces trims to empty and is mapped to N/A here as well.
                if (string.IsNullOrEmpty(txtSituacao))
                {
                    txtSituacao = "N/A";
                }

               // The computed pair replaces both result columns, so the query's
               // NOME_RESULTADO_MATRICULA text serves only as input to this step.
               var sitCalculada = Utils.CalculaSituacao(txtSituacao, idAnoEscolar);

                row["COD_RESULTADO_MATRICULA"] = sitCalculada.Codigo;
                row["NOME_RESULTADO_MATRICULA"] = sitCalculada.Descricao;
                int pk = 0;
                // ERPPK_ALUNO is the raw FK_Aluno, so the Replace leaves it as it is. An
                // unparsable value adds 0, which keeps the list aligned with the rows.
                int.TryParse(row["ERPPK_ALUNO"].ToString().Replace("REG_", ""), out pk);
                lPkAlunos.Add(pk);

                int pkEE = 0;
                // ERPPK_EE is 'REG_' + key in the query, so stripping the prefix recovers the
                // number; REG_17 gives 17.
                int.TryParse(row["ERPPK_EE"].ToString().Replace("REG_", ""), out pkEE);
                lPKEE.Add(pkEE);
                // Parsing the class key is skipped when the year has no PIEF classes. A row keeps
                // the query's 'N' unless its COD_TURMA, with REG_ removed, is in the list.
                if (lTurmasPIEF.Count > 0)
                {
                    int pkTurma = 0;
                    if (int.TryParse(row["COD_TURMA"].ToString().Replace("REG_", ""), out pkTurma) && lTurmasPIEF.Contains(pkTurma))
                    {
                        row["TURMA_PIEF"] = "S";
                    }
                }
            }
            return Utils.CriaCSV(result, 0);
        }
        /// <summary>
        /// Returns the M_Turma keys of the given year whose dadosextra text contains the literal
        /// TurmaPIEF\":true. After C# escaping, that literal includes the backslash and quote. The
        /// year is passed as a parameter.
        /// </summary>
        public List<int> GetIdsTurmasPIEF(int anoLetivo)
        {
            string SQLTurmasPIEF = "Select Pk_Turma from M_Turma Where AnoLectivo = @anoL and dadosextra like '%TurmaPIEF\\\":true%'";

            var tab = SQL.Q(BdItem.MIG2, SQLTurmasPIEF, SQL.Parameter("anoL", anoLetivo));

            return tab.ColumnAsList();
        }

        /// <summary>
        /// Builds the enrolment query for anoLetivo. Tables are qualified with the MIG2, MIG9 and
        /// MIG10 database names, so one statement spans all three.
        /// </summary>
        public string GetSQL(int anoLetivo)
        {
            var dbMigracaoReg = SQL.GetBdName(BdItem.MIG2) + ".dbo.";
            var dbMigracaoIdent = SQL.GetBdName(BdItem.MIG9) + ".dbo.";
            var dbMigracaoMisi = SQL.GetBdName(BdItem.MIG10) + ".dbo.";
            // DATA_STATUS_MATRICULA prefers the situation date and falls back to the enrolment
            // date. NOME_RESULTADO_MATRICULA prefers TransitaExtenso, then the evaluation text,
            // then N/A, and COD_RESULTADO_MATRICULA stays empty for GetCSV to fill. School and
            // agrupamento come through left joins to the MISI tables, so COD_AGRUPAMENTO falls
            // back to the school code and both can be null. Each enrolment line is joined, and
            // distinct merges rows that turn out identical. CICLO is always N/A, and TURMA_PIEF
            // starts as N.
            return $@"
select distinct 
    'REG_' + cast(m.pk_matricula as varchar) ERPPK_MATRICULA, 
    m.FK_Aluno ERPPK_ALUNO, 
    t.AnoLectivo ANO_LECTIVO_MATRICULA, 
    s.Abreviatura COD_STATUS_MATRICULA, 
    s.Descricao NOME_STATUS_MATRICULA, 
    ISNULL(convert(datetime,m.DataSituacaoDaMatricula, 102), convert(datetime,m.DataMatricula,102)) 'DATA_STATUS_MATRICULA', 
    '' 'COD_RESULTADO_MATRICULA', 
    case when (TransitaExtenso is null or TransitaExtenso ='') then 
	case when (AM.Avaliacao is null or AM.Avaliacao ='') then 'N/A' Else Am.avaliacao end 
	else TransitaExtenso end as NOME_RESULTADO_MATRICULA,
    '' DATA_RESULTADO_MATRICULA, 
    isnull(agrpMisi.Cod_Agrupamento, escMisi.Cod_Escola) COD_AGRUPAMENTO, 
    isnull(agrpMisi.Nome_Agrupamento, escMisi.Nome) NOME_AGRUPAMENTO, 
    escMisi.Cod_Escola COD_ESCOLA, 
    escMisi.Nome NOME_ESCOLA, 
    'REG_' + cast(t.PK_Turma as varchar) COD_TURMA, 
    anesc.NomeAbreviadoParaTurma + ' ' + t.Designacao collate database_default NOME_TURMA, 
    anesc.PK_NomeAnoEscolar COD_NIVEL_ESCOLAR, 
    anesc.Designacao NOME_NIVEL_ESCOLAR, 
    m.fk_nivel COD_NIVEL_ESCOLAR_GRUPO, 
    case anEsc.FK_NivelEnsino WHEN 5 THEN 'SEC' ELSE anEsc.NomeExtensoParaTurma END NOME_NIVEL_ESCOLAR_GRUPO, 
    'REG_' + cast(c.PK_Curso as varchar) COD_CURSO, 
    c.Nome + ' ' + c.DecretoLei NOME_CURSO, 
    isnull(M.EscalaoAse, '--') COD_ASE, 
    isnull(M.EscalaoAse, '--') NOME_ASE, 
    '' DATA_INICIO_ASE, '' VALOR_RENDIMENTO, '' VALOR_HABITACAO, '' VALOR_DESPESAS_SAUDE, 
    i.NElementosAgregado NR_PESSOAS_AGREGADO, 
    CASE ISNULL(m.AlunoComEnsinoArticulado, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_ENSINO_ARTICULADO, 
    CASE ISNULL(m.TemComputador, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_COMPUTADOR, 
    CASE ISNULL(m.TemInternet, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_INTERNET, 
    CASE ISNULL(m.UsaTransporte, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_TRANSPORTE_ESCOLAR, 
    CASE ISNULL(m.AutorizaSairLivre, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_LIVRE, 
    CASE ISNULL(m.AutorizaSairAlmoco, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_ALMOCO, 
    CASE ISNULL(m.AutorizaSairTempo, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_ULT_TEMPO, 
    'REG_' + cast(m.FK_EncarregadoEducacao as varchar) ERPPK_EE,
	CASE ISNULL(m.AlunoComNEE, 0) WHEN 1 THEN 'S' ELSE 'N' END NEE, 
	CASE ISNULL(m.CEI, 0) WHEN 1 THEN 'S' ELSE 'N' END CEI,
	m.NumeroOrdemTurma NUMERO_NA_TURMA,
    'N/A' CICLO,
    CASE ISNULL(m.ReduzTurma, 0) WHEN 1 THEN 'S' WHEN 2 THEN 'N/A' ELSE 'N' END REDUZ_TURMA,
    'N' as TURMA_PIEF
from {dbMigracaoReg}M_Matricula M 
    join {dbMigracaoReg}m_turma t on PK_Turma = FK_Turma 
    join {dbMigracaoMisi}[SituacaoMatricula] s on FK_SituacaoDaMatricula = PK_SituacaoMatricula 
    join {dbMigracaoIdent}D_EscolasAgrupamento escAgrp on PK_EscolaAgrupamento = T.FK_Escola 
    left join {dbMigracaoMisi}Escolas_MISI escMisi on escMisi.Cod_Escola = escAgrp.CodigoEscolaMISI 
    left join {dbMigracaoMisi}Agrupamentos_MISI agrpMisi on agrpMisi.Cod_Agrupamento = escMisi.Agrup_ID 
    join {dbMigracaoIdent}D_NomeAnoEscolar anEsc on anEsc.PK_NomeAnoEscolar = M.FK_AnoNaTurma 
    join {dbMigracaoReg}M_LinhaMatricula on PK_Matricula = FK_Matricula 
    join {dbMigracaoReg}M_OfertaTurno on PK_OfertaTurno = FK_OfertaTurno 
    join {dbMigracaoReg}M_OfertaCurricular on PK_OfertaCurricular = FK_OfertaCurricular 
    join {dbMigracaoReg}C_MatrizCurricular on PK_MatrizCurricular = FK_MatrizCurricular 
    join {dbMigracaoReg}C_Curso c on PK_Curso = FK_Curso 
    join {dbMigracaoIdent}I_IdentAluno I on PK_IdentAluno = m.FK_Aluno
    left join {dbMigracaoReg}M_AvaliacaoMatriculaTurma AMT on AMT.FK_Matricula = m.PK_Matricula AND AMT.FK_Turma = m.FK_Turma
    left join {dbMigracaoReg}D_AvaliacaoMatricula AM on AM.PK_AvaliacaoMatricula = AMT.FK_AvaliacaoMatricula
where t.AnoLectivo = {anoLetivo} ";
        }
    }
}
