/*
 * Produces the absence rows for one school year from the regular database as a list of CSV lines.
 * It does not check whether the database can be reached. After the query, it fills NOME_TIPO_FALTA
 * from the TipoFaltas enum description of each row's type code.
 */
using InovarMais.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace selneLor
{
    public class FaltasRegular
    {
        public List<String> GetCSV(int anoLetivo)
        {
            DataTable dt = SQL.Q(Shared.BdItem.Regular, GetSQL(anoLetivo), SQL.EmptyParam);

            if (dt.Rows.Count > 0)
            {
                // Made writable so the description can replace the empty placeholder. The
                // MaxLength of 100 lets descriptions longer than the query's empty-string column
                // fit.
                dt.Columns["NOME_TIPO_FALTA"].ReadOnly = false;
                dt.Columns["NOME_TIPO_FALTA"].MaxLength = 100;
                foreach (DataRow row in dt.Rows)
                {
                    int tipoFalta = 0;
                    // An unparsable code leaves tipoFalta at 0 before the enum cast.
                    int.TryParse(row["COD_TIPO_FALTA"].ToString(), out tipoFalta);
                    row["NOME_TIPO_FALTA"] = Utils.GetEnumDescription((TipoFaltas)tipoFalta);
                }

                return Utils.CriaCSV2(dt, 0);
            }
            else
            {
                return new List<string>();
            }
        }

        public string GetSQL(int anoLetivo)
        {
            string baseADatosReg = SQL.GetBdName(Shared.BdItem.Regular) + ".dbo.";
            // Unlike the professional query, HORA_FALTA is taken as stored in HoraInicio rather
            // than computed from a slot number. ERPPK_PROF_FALTA is always empty. Keys carry the
            // 'REG_' prefix so they do not collide with the professional source.
            string sql = $@"
select 'REG_' + cast(PK_MatriculaFalta as varchar) 'ERPPK_FALTA', 
    FK_Aluno 'ERPPK_ALUNO', 
    t.AnoLectivo 'ANO_LECTIVO_MATRICULA', 
    'REG_' + cast(cm.FK_Disciplina as varchar) 'COD_DISCIPLINA',
    d.NomeExtenso 'NOME_DISCIPLINA', 
    convert(datetime, mf.DataFalta, 102) 'DATA_FALTA', 
    mf.HoraInicio 'HORA_FALTA', 
    mf.FK_TipoFalta 'COD_TIPO_FALTA', 
    ''  'NOME_TIPO_FALTA', 
    ''  'ERPPK_PROF_FALTA' 
from {baseADatosReg}M_MatriculaFalta MF 
    join {baseADatosReg}M_LinhaMatricula on PK_LinhaMatricula = FK_LinhaMatricula 
    join {baseADatosReg}M_Matricula M on PK_Matricula = FK_Matricula 
    join {baseADatosReg}M_Turma T on T.PK_Turma = M.FK_Turma 
    join {baseADatosReg}M_OfertaTurno on FK_OfertaTurno= PK_OfertaTurno 
    join {baseADatosReg}M_OfertaCurricular oc on oc.PK_OfertaCurricular = FK_OfertaCurricular 
    join {baseADatosReg}C_MatrizCurricular cm on cm.PK_MatrizCurricular = FK_MatrizCurricular 
    join {baseADatosReg}C_Disciplina D on PK_Disciplina = FK_Disciplina 
where AnoLectivo = {anoLetivo} ";
            return sql;
        }


    }
}
