/*
 * Produces the absence rows for one school year from the professional database as a list of CSV
 * lines. GetSQL selects each absence with its student, class year, subject and time-slot number.
 * GetCSV then rewrites two columns in memory: it fills the absence-type name from the TipoFaltas
 * enum, and it turns the slot number into a clock time through CalculaTempo. If the database is
 * unreachable or returns no rows, the result is an empty list.
 */
using InovarMais.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace selneLor
{
    public class FaltasProfissional
    {
        public List<String> GetCSV(int ano)
        {
            if (!SQL.CanConnectTo(Shared.BdItem.VocacionalInd))
            {
                return new List<string>();
            }

            DataTable dt = SQL.Q(Shared.BdItem.VocacionalInd, GetSQL(ano), SQL.EmptyParam);

            if (dt.Rows.Count > 0)
            {
                // Columns are made writable so the loop can overwrite the values in place. The
                // name column's MaxLength is set to 100 so that no narrower limit from the
                // empty-string column in the query blocks the enum description.
                dt.Columns["NOME_TIPO_FALTA"].ReadOnly = false;
                dt.Columns["NOME_TIPO_FALTA"].MaxLength = 100;
                dt.Columns["HORA_FALTA"].ReadOnly = false;
                foreach (DataRow row in dt.Rows)
                {
                    int tipoFalta = 0;
                    // If the code does not parse, tipoFalta stays 0, and (TipoFaltas)0 is still
                    // described.
                    int.TryParse(row["COD_TIPO_FALTA"].ToString(), out tipoFalta);
                    row["NOME_TIPO_FALTA"] = Utils.GetEnumDescription((TipoFaltas)tipoFalta);

                    int iTempo = 0;
                    // A value that does not parse leaves iTempo at 0, which CalculaTempo turns
                    // into the first slot time.
                    int.TryParse(row["HORA_FALTA"].ToString(), out iTempo);
                    row["HORA_FALTA"] = CalculaTempo(iTempo);
                }

                return Utils.CriaCSV2(dt, 0);
            }
            else
            {
                return new List<string>();
            }
        }

        private String GetSQL(int ano)
        {
            string baseADatosVoc = SQL.GetBdName(Shared.BdItem.VocacionalInd) + ".dbo.";
            // DISTINCT removes duplicates caused by the joins. ERPPK_PROF_FALTA comes from a left
            // join that picks the shift's professor with the latest Inicio on or before DataFalta.
            // When no such professor exists, it is NULL.
            string sql = $@"
select distinct    
    'PROF_' + cast(PK_LinhaMatriculaFalta as varchar) 'ERPPK_FALTA', 
    FK_Aluno 'ERPPK_ALUNO',
    T.AnoLectivo 'ANO_LECTIVO_MATRICULA', 
    'PROF_' + cast(PK_Disciplina as varchar) 'COD_DISCIPLINA', 
    D.NomeExtenso 'NOME_DISCIPLINA', 
    convert(datetime, DataFalta, 102)'DATA_FALTA', 
    cast(Tempo as varchar) 'HORA_FALTA', 
    Fk_TipoFalta 'COD_TIPO_FALTA', 
    '' 'NOME_TIPO_FALTA', 
    PT.FK_Professor 'ERPPK_PROF_FALTA' 
from {baseADatosVoc}M_LinhaMatriculaFalta 
    join {baseADatosVoc}M_LinhaMatricula LM on PK_LinhaMatricula = FK_LinhaMatricula 
    join {baseADatosVoc}M_Matricula on PK_Matricula = FK_Matricula 
    join {baseADatosVoc}M_TempoTipoFalta TP on FK_LinhaMatriculaFalta = PK_LinhaMatriculaFalta 
    join {baseADatosVoc}M_OfertaTurno on PK_OfertaTurno = LM.FK_OfertaTurno 
    join {baseADatosVoc}M_OfertaCurricular OC on PK_OfertaCurricular = FK_OfertaCurricular 
    join {baseADatosVoc}C_DistribuicaoCurricular on PK_DistribuicaoCurricular = FK_DistribuicaoCurricular 
    join {baseADatosVoc}C_MatrizCurricular on PK_MatrizCurricular = FK_MatrizCurricular 
    join {baseADatosVoc}M_Turma T on OC.FK_Turma = PK_Turma 
    join {baseADatosVoc}C_Disciplina D on PK_Disciplina = FK_Disciplina  
    left join {baseADatosVoc}M_ProfessorTurno PT on PK_OfertaTurno = PT.FK_OfertaTurno and PT.FK_Professor = (select top 1 FK_Professor from {baseADatosVoc}M_ProfessorTurno where FK_OfertaTurno = PK_OfertaTurno and Inicio <= DataFalta order by Inicio desc)
where AnoLectivo = {ano} ";

            return sql;
        }

        /// <summary>
        /// Converts a slot count to a start time: 08:15 plus 45 minutes per slot, so 3 gives 10:30.
        /// Zero or negative counts give 08:15. The output format follows the current culture's
        /// short-time pattern.
        /// </summary>
        private static string CalculaTempo(int numTempo)
        {
            DateTime dt = new DateTime(1,1,1,8,15,00);

            for (int i = 1; i <= numTempo; i++)
            {
                dt = dt.AddMinutes(45);
            }
            return dt.ToShortTimeString();
        }
    }
}
