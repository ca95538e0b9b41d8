/*
 * Produces the same per-term lesson counts as the professional-course export, but for the
 * regular-course database. Its codes carry a 'REG_' prefix, and term dates are read from the
 * D_AnoLectivo table of the AlunosCore database. GetCSV queries the regular database without first
 * checking that it can connect, returns an empty list on no rows, and otherwise converts with
 * Utils.CriaCSV2.
 */
using InovarMais.Core;
using System.Collections.Generic;
using System.Data;

namespace selneLor
{
    public class AssiduidadeRelativaRegular
    {
        public List<string> GetCSV(int anoLetivo)
        {

            // No CanConnectTo check precedes this query, so whatever SQL.Q does with an
            // unreachable database reaches the caller.
            DataTable dg = SQL.Q(Shared.BdItem.AlunosRegular, GetSQL(anoLetivo), SQL.EmptyParam);

            if (dg.Rows.Count == 0)
            {
                // Zero rows return an empty list without calling CriaCSV2.
                return new List<string>();
            }

            return Utils.CriaCSV2(dg, -1);
        }

        /// <summary>
        /// Public, so the query text can be obtained without running it.
        /// </summary>
        public string GetSQL(int anoLetivo)
        {
            string dbRegular = SQL.GetBdName(Shared.BdItem.AlunosRegular) + ".dbo.";
            // Term dates come from this second database through a three-part name, so it must be
            // reachable from the same connection.
            string dbIdent = SQL.GetBdName(Shared.BdItem.AlunosCore) + ".dbo.";
            // Compared with the professional query, the curriculum matrix is reached straight from
            // OfertaCurricular. TM is joined on the enrolment's class using an unqualified M_Turma
            // name, which SQL Server resolves in the connection's current database. Term 1 counts
            // every summary up to P1DataFim; terms 2 and 3 use inclusive start and end dates. A
            // shift without summaries in a term drops out of that term because the join is inner.
            // Class 5 and subject 9 give 'REG_5' and 'REG_9'. DISTINCT removes repeated enrolment
            // lines within a term, while UNION ALL keeps all three terms.
            return $@"
SELECT DISTINCT M.FK_Aluno 'ERPPK_ALUNO', 'REG_' + CAST(OC.FK_Turma AS VARCHAR) 'COD_TURMA', 'REG_' + cast(MC.FK_Disciplina as varchar) 'COD_DISCIPLINA', OT.Numero 'Turno', tm.AnoLectivo, PS.Total 'AulasDadas', '1P' 'PeriodoLetivo' 
FROM {dbRegular}M_Matricula M 
    JOIN {dbRegular}M_LinhaMatricula LM ON M.PK_Matricula = LM.FK_Matricula 
    JOIN {dbRegular}M_OfertaTurno OT ON OT.PK_OfertaTurno = LM.FK_OfertaTurno 
    JOIN {dbRegular}M_OfertaCurricular OC ON OC.PK_OfertaCurricular = OT.FK_OfertaCurricular 
    JOIN {dbRegular}C_MatrizCurricular MC ON MC.PK_MatrizCurricular = OC.FK_MatrizCurricular 
    JOIN M_Turma TM ON TM.PK_Turma = M.FK_Turma
    JOIN (
        SELECT FK_OfertaTurno, FK_Turma, FK_Disciplina, COUNT(PK_ProfessorSumario) Total 
        FROM {dbRegular}P_ProfessorSumario PS 
            JOIN {dbRegular}M_Turma T ON T.PK_Turma = PS.FK_Turma 
            JOIN {dbIdent}D_AnoLectivo AN on AN.Ano = T.AnoLectivo
        WHERE T.AnoLectivo = {anoLetivo} AND PS.DataSumario <= AN.P1DataFim
        GROUP BY FK_Turma, FK_OfertaTurno, FK_Disciplina) as PS 
    ON PS.FK_Disciplina = MC.FK_Disciplina and ps.FK_Turma = OC.FK_Turma and ps.FK_OfertaTurno = OT.PK_OfertaTurno 

UNION ALL

SELECT DISTINCT M.FK_Aluno 'ERPPK_ALUNO', 'REG_' + CAST(OC.FK_Turma AS VARCHAR) 'COD_TURMA', 'REG_' + cast(MC.FK_Disciplina as varchar) 'COD_DISCIPLINA', OT.Numero 'Turno', tm.AnoLectivo, PS.Total 'AulasDadas', '2P' 'PeriodoLetivo' 
FROM {dbRegular}M_Matricula M 
    JOIN {dbRegular}M_LinhaMatricula LM ON M.PK_Matricula = LM.FK_Matricula 
    JOIN {dbRegular}M_OfertaTurno OT ON OT.PK_OfertaTurno = LM.FK_OfertaTurno 
    JOIN {dbRegular}M_OfertaCurricular OC ON OC.PK_OfertaCurricular = OT.FK_OfertaCurricular 
    JOIN {dbRegular}C_MatrizCurricular MC ON MC.PK_MatrizCurricular = OC.FK_MatrizCurricular 
    JOIN M_Turma TM ON TM.PK_Turma = M.FK_Turma
    JOIN (
        SELECT FK_OfertaTurno, FK_Turma, FK_Disciplina, COUNT(PK_ProfessorSumario) Total 
        FROM {dbRegular}P_ProfessorSumario PS 
            JOIN {dbRegular}M_Turma T ON T.PK_Turma = PS.FK_Turma 
            JOIN {dbIdent}D_AnoLectivo AN on AN.Ano = T.AnoLectivo
        WHERE T.AnoLectivo = {anoLetivo} AND (PS.DataSumario >= AN.P2DataInicio AND PS.DataSumario <= AN.P2DataFim)
        GROUP BY FK_Turma, FK_OfertaTurno, FK_Disciplina) as PS 
    ON PS.FK_Disciplina = MC.FK_Disciplina and ps.FK_Turma = OC.FK_Turma and ps.FK_OfertaTurno = OT.PK_OfertaTurno

UNION ALL

SELECT DISTINCT M.FK_Aluno 'ERPPK_ALUNO', 'REG_' + CAST(OC.FK_Turma AS VARCHAR) 'COD_TURMA', 'REG_' + cast(MC.FK_Disciplina as varchar) 'COD_DISCIPLINA', OT.Numero 'Turno', tm.AnoLectivo, PS.Total 'AulasDadas', '3P' 'PeriodoLetivo' 
FROM {dbRegular}M_Matricula M 
    JOIN {dbRegular}M_LinhaMatricula LM ON M.PK_Matricula = LM.FK_Matricula 
    JOIN {dbRegular}M_OfertaTurno OT ON OT.PK_OfertaTurno = LM.FK_OfertaTurno 
    JOIN {dbRegular}M_OfertaCurricular OC ON OC.PK_OfertaCurricular = OT.FK_OfertaCurricular 
    JOIN {dbRegular}C_MatrizCurricular MC ON MC.PK_MatrizCurricular = OC.FK_MatrizCurricular 
    JOIN M_Turma TM ON TM.PK_Turma = M.FK_Turma
    JOIN (
        SELECT FK_OfertaTurno, FK_Turma, FK_Disciplina, COUNT(PK_ProfessorSumario) Total 
        FROM {dbRegular}P_ProfessorSumario PS 
            JOIN {dbRegular}M_Turma T ON T.PK_Turma = PS.FK_Turma 
            JOIN {dbIdent}D_AnoLectivo AN on AN.Ano = T.AnoLectivo
        WHERE T.AnoLectivo = {anoLetivo} AND (PS.DataSumario >= AN.P3DataInicio AND PS.DataSumario <= AN.P3DataFim)
        GROUP BY FK_Turma, FK_OfertaTurno, FK_Disciplina) as PS 
    ON PS.FK_Disciplina = MC.FK_Disciplina and ps.FK_Turma = OC.FK_Turma and ps.FK_OfertaTurno = OT.PK_OfertaTurno";
        }
    }
}
