/*
 * Counts the lessons recorded as teacher summary rows for each class, subject and shift in the
 * professional-course database, over each of three terms of a school year. It emits one row per
 * enrolled student and term carrying that count. GetCSV returns an empty list when the database
 * cannot be reached or the query yields nothing; otherwise it hands the table to Utils.CriaCSV2.
 * GetSQL builds three almost identical selects joined by UNION ALL, which differ only in the date
 * window and the '1P', '2P' or '3P' label.
 */
using System.Collections.Generic;
using System.Data;
using InovarMais.Core;

namespace selneLor
{
    public  class AssiduidadeRelativaProfissional
    {
        public List<string> GetCSV(int anoLetivo)
        {
            // An unreachable database gives the same empty list as a year with no data, so callers
            // cannot tell the two apart.
            if (!SQL.CanConnectTo(Shared.BdItem.AlunosProf))
            {
                return new List<string>();
            }

            // anoLetivo is an int written into the query text; no parameters are bound.
            DataTable dg = SQL.Q(Shared.BdItem.AlunosProf, GetSQL(anoLetivo), SQL.EmptyParam);

            if (dg.Rows.Count == 0)
            {
                return new List<string>();
            }

            return Utils.CriaCSV2(dg, -1);
        }

        private string GetSQL(int anoLetivo)
        {
            // Tables are qualified with the database name and dbo schema, so the query does not
            // depend on the connection's default database.
            string dbProf = SQL.GetBdName(Shared.BdItem.AlunosProf) + ".dbo.";

            // The inner subquery counts summaries per class, shift and subject, taking term dates
            // from the D_AnoLectivo row whose Ano equals the class's year. Term 1 has only an
            // upper bound, so every summary up to P1DataFim counts; terms 2 and 3 use inclusive
            // start and end dates. Because the join is inner, a shift with no summaries in a term
            // gives no row for that term rather than a zero. Codes are prefixed, so class 12 and
            // subject 7 become 'PROF_12' and 'PROF_7'.
            return $@"
SELECT DISTINCT M.FK_Aluno 'ERPPK_ALUNO', 'PROF_' + CAST(OC.FK_Turma AS VARCHAR) 'COD_TURMA', 'PROF_' + cast(MC.FK_Disciplina as varchar) 'COD_DISCIPLINA', OT.Numero 'Turno', tm.AnoLectivo, PS.Total 'AulasDadas', '1P' 'PeriodoLetivo'
FROM {dbProf}M_Matricula M  
    JOIN {dbProf}M_LinhaMatricula LM ON M.PK_Matricula = LM.FK_Matricula 
    JOIN {dbProf}M_OfertaTurno OT ON OT.PK_OfertaTurno = LM.FK_OfertaTurno 
    JOIN {dbProf}M_OfertaCurricular OC ON OC.PK_OfertaCurricular = OT.FK_OfertaCurricular 
    JOIN {dbProf}C_DistribuicaoCurricular DC ON DC.PK_DistribuicaoCurricular = OC.FK_DistribuicaoCurricular 
    JOIN {dbProf}C_MatrizCurricular MC ON MC.PK_MatrizCurricular = DC.FK_MatrizCurricular 
    JOIN {dbProf}M_Turma TM ON TM.PK_Turma = OC.FK_Turma
    JOIN (
        SELECT FK_OfertaTurno, FK_Turma, FK_Disciplina, COUNT(PK_ProfessorSumario) Total 
        FROM {dbProf}P_ProfessorSumario PS 
            JOIN {dbProf}M_Turma T ON T.PK_Turma = PS.FK_Turma
            JOIN {dbProf}D_AnoLectivo AN ON AN.Ano = T.AnoLectivo 
        WHERE T.AnoLectivo = {anoLetivo} AND PS.DataSumario <= P1DataFim 
        GROUP BY FK_Turma, FK_OfertaTurno,  FK_Disciplina) as PS 
    ON PS.FK_Disciplina = MC.FK_Disciplina and ps.FK_Turma = OC.FK_Turma and ps.FK_OfertaTurno = OT.PK_OfertaTurno 

UNION ALL

SELECT DISTINCT M.FK_Aluno 'ERPPK_ALUNO', 'PROF_' + CAST(OC.FK_Turma AS VARCHAR) 'COD_TURMA', 'PROF_' + cast(MC.FK_Disciplina as varchar) 'COD_DISCIPLINA', OT.Numero 'Turno', tm.AnoLectivo, PS.Total 'AulasDadas', '2P' 'PeriodoLetivo'
FROM {dbProf}M_Matricula M  
    JOIN {dbProf}M_LinhaMatricula LM ON M.PK_Matricula = LM.FK_Matricula 
    JOIN {dbProf}M_OfertaTurno OT ON OT.PK_OfertaTurno = LM.FK_OfertaTurno 
    JOIN {dbProf}M_OfertaCurricular OC ON OC.PK_OfertaCurricular = OT.FK_OfertaCurricular 
    JOIN {dbProf}C_DistribuicaoCurricular DC ON DC.PK_DistribuicaoCurricular = OC.FK_DistribuicaoCurricular 
    JOIN {dbProf}C_MatrizCurricular MC ON MC.PK_MatrizCurricular = DC.FK_MatrizCurricular 
    JOIN {dbProf}M_Turma TM ON TM.PK_Turma = OC.FK_Turma
    JOIN (
        SELECT FK_OfertaTurno, FK_Turma, FK_Disciplina, COUNT(PK_ProfessorSumario) Total 
        FROM {dbProf}P_ProfessorSumario PS 
            JOIN {dbProf}M_Turma T ON T.PK_Turma = PS.FK_Turma
            JOIN {dbProf}D_AnoLectivo AN ON AN.Ano = T.AnoLectivo 
        WHERE T.AnoLectivo = {anoLetivo} AND ( PS.DataSumario >= P2DataInicio AND PS.DataSumario <= P2DataFim)
        GROUP BY FK_Turma, FK_OfertaTurno,  FK_Disciplina) as PS 
    ON PS.FK_Disciplina = MC.FK_Disciplina and ps.FK_Turma = OC.FK_Turma and ps.FK_OfertaTurno = OT.PK_OfertaTurno 

UNION ALL

SELECT DISTINCT M.FK_Aluno 'ERPPK_ALUNO', 'PROF_' + CAST(OC.FK_Turma AS VARCHAR) 'COD_TURMA', 'PROF_' + cast(MC.FK_Disciplina as varchar) 'COD_DISCIPLINA', OT.Numero 'Turno', tm.AnoLectivo, PS.Total 'AulasDadas', '3P' 'PeriodoLetivo'
FROM {dbProf}M_Matricula M  
    JOIN {dbProf}M_LinhaMatricula LM ON M.PK_Matricula = LM.FK_Matricula 
    JOIN {dbProf}M_OfertaTurno OT ON OT.PK_OfertaTurno = LM.FK_OfertaTurno 
    JOIN {dbProf}M_OfertaCurricular OC ON OC.PK_OfertaCurricular = OT.FK_OfertaCurricular 
    JOIN {dbProf}C_DistribuicaoCurricular DC ON DC.PK_DistribuicaoCurricular = OC.FK_DistribuicaoCurricular 
    JOIN {dbProf}C_MatrizCurricular MC ON MC.PK_MatrizCurricular = DC.FK_MatrizCurricular 
    JOIN {dbProf}M_Turma TM ON TM.PK_Turma = OC.FK_Turma
    JOIN (
        SELECT FK_OfertaTurno, FK_Turma, FK_Disciplina, COUNT(PK_ProfessorSumario) Total 
        FROM {dbProf}P_ProfessorSumario PS 
            JOIN {dbProf}M_Turma T ON T.PK_Turma = PS.FK_Turma
            JOIN {dbProf}D_AnoLectivo AN ON AN.Ano = T.AnoLectivo 
        WHERE T.AnoLectivo = {anoLetivo} AND ( PS.DataSumario >= P3DataInicio AND PS.DataSumario <= P3DataFim)
        GROUP BY FK_Turma, FK_OfertaTurno,  FK_Disciplina) as PS 
    ON PS.FK_Disciplina = MC.FK_Disciplina and ps.FK_Turma = OC.FK_Turma and ps.FK_OfertaTurno = OT.PK_OfertaTurno ";
        }
    }
}
