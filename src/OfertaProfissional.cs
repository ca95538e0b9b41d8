/*
 * Exports the professional course offer from the VocacionalInd database as a single CSV string,
 * giving courses, subjects and modules with their order and hourly load. If the database is
 * unreachable or returns no rows, it returns an empty string.
 */
using System.Data;
using InovarMais.Core;
namespace selneLor
{
    public class OfertaProfissional
    {
        public string GetCSV(int ano)
        {
            if (!SQL.CanConnectTo(Shared.BdItem.VocacionalInd))
            {
                return "";
            }

            DataTable dt = SQL.Q(Shared.BdItem.VocacionalInd, GetSQL(ano), SQL.EmptyParam);

            if (dt.Rows.Count == 0)
            {
                return "";
            }
            else
            {
                return Utils.CriaCSV(dt);
            }
        }

        private string GetSQL(int ano)
        {
            // The table names are unqualified, so they resolve in VocacionalInd, where GetCSV runs
            // the query. DURACAO is a constant 3. ANO_CURRICULAR is FK_Ano minus 4. The nested
            // INNER JOIN … ON syntax links the offer to the course matrix and the modules. Only
            // modules with positive load are kept, for classes from two years before ano onward;
            // for example, ano 2023 takes 2021 and later.
            string sql = $@"
select distinct
'PROF_' + cast(C.PK_Curso as varchar) 'COD_CURSO', 
C.Cod_ME 'COD_CURSO_ME', 
C.Nome 'NOME_CURSO', 
3 'DURACAO', 
'PROF_' + cast(D.PK_Disciplina as varchar) 'COD_DISCIPLINA', 
D.NomeExtenso 'NOME_DISCIPLINA',
M.PK_ModuloCurricular 'COD_MODULO',
M.Codigo 'COD_MODULO_ANQ',
M.Designacao 'NOME_MODULO',
T.AnoLectivo 'ANO_LETIVO',
T.FK_Ano - 4 'ANO_CURRICULAR',
DM.Ordem 'ORDEM',
DM.CargaHoraria 'CARGA_HORARIA'
FROM            M_OfertaCurricular AS O INNER JOIN
                         C_Curso AS C INNER JOIN
                         C_MatrizCurricular ON C.PK_Curso = C_MatrizCurricular.FK_Curso INNER JOIN
                         C_Disciplina AS D ON C_MatrizCurricular.FK_Disciplina = D.PK_Disciplina INNER JOIN
                         C_DistribuicaoCurricular AS DC ON C_MatrizCurricular.PK_MatrizCurricular = DC.FK_MatrizCurricular ON O.FK_DistribuicaoCurricular = DC.PK_DistribuicaoCurricular INNER JOIN
                         M_DistribuicaoModulo AS DM INNER JOIN
                         C_ModuloCurricular AS M ON DM.FK_ModuloCurricular = M.PK_ModuloCurricular ON O.PK_OfertaCurricular = DM.FK_OfertaCurricular INNER JOIN
                         M_Turma AS T ON O.FK_Turma = T.PK_Turma
WHERE        (DM.CargaHoraria > 0) AND (T.AnoLectivo >= {ano} - 2)";

            return sql;
        }
    }
}
