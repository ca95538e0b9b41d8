/*
 * Lists which professor teaches which subject in which class for one year in the professional
 * database, returning one CSV line per distinct combination. If the database is unreachable or the
 * query returns nothing, it yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using InovarMais.Core;

namespace selneLor
{
    public class ProfessorDisciplinaProfissional
    {
        public List<string> GetCSV(int anoLetivo)
        {
            if (!SQL.CanConnectTo(Shared.BdItem.VocacionalInd))
            {
                return new List<string>();
            }

            DataTable dt = SQL.Q(Shared.BdItem.VocacionalInd, GetSQL(anoLetivo), SQL.EmptyParam);

            if (dt.Rows.Count == 0)
            {
                return new List<string>();
            }
            else
            {
                return Utils.CriaCSV2(dt);
            }
        }

        private String GetSQL(int anoLetivo)
        {
            // Professors come from the shift assignments in M_ProfessorTurno. The subject is
            // reached through the curricular distribution and then the matrix. Keys carry the
            // 'PROF_' prefix.
            string sql = $@"
select distinct FK_Professor 'ERPPK_PROF', 'PROF_' + cast(PK_Turma as varchar)'COD_TURMA', 'PROF_' + cast(FK_Disciplina as varchar) 'COD_DISCIPLINA',
d.NomeExtenso 'NOME_DISCIPLINA' 
from m_turma
join m_ofertacurricular on pk_turma =FK_Turma
join M_OfertaTurno on PK_OfertaCurricular = FK_OfertaCurricular
join M_ProfessorTurno on PK_OfertaTurno = FK_OfertaTurno
join C_DistribuicaoCurricular on FK_DistribuicaoCurricular = PK_DistribuicaoCurricular
join C_MatrizCurricular on FK_MatrizCurricular =  PK_MatrizCurricular
join C_Disciplina d on fk_Disciplina = pk_disciplina 
where AnoLectivo = {anoLetivo}";

            return sql;
        }
    }
}
