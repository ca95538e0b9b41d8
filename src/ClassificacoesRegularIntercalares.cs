/*
 * Collects first-interim internal grades for periods 1 to 3 of one school year as CSV rows. It
 * runs one query per period for the student database and joins the non-null results into one list.
 * Each query follows the regular period query, but it reads M_LinhaMatriculaNotasIntercalares, and
 * that table's primary key forms the row key.
 */
using InovarMais.Core;
using InovarMais.Core.Shared;
using System.Collections.Generic;

namespace selneLor
{
    public class ClassificacoesRegularIntercalares
    {
        private string dbAluno { get; set; }
        private string dbIdent { get; set; }

        public ClassificacoesRegularIntercalares() 
        {
            dbAluno = SQL.GetBdName(BdItem.BdAluno) + ".dbo.";
            dbIdent = SQL.GetBdName(BdItem.BdIdent) + ".dbo.";
        }

        public List<string> GetCSV(int anoLetivo)
        {
            var csv = new List<string>();

            for (int i= 1; i < 4; i++)
            {
                // If a period's result is null, it is skipped and the other periods still
                // contribute.
                var csv2 = Utils.GetCSV2(BdItem.BdAluno, GetSQLPeriodos(i, anoLetivo));
                if (csv2 != null)
                { csv.AddRange(csv2); }
            }            
        
            return csv;
        }


        /// <summary>
        /// For periodo 1, COD_PERIODO becomes "P1I1" and the key prefix becomes "1P_". The query
        /// reads ln.Nota1P, ln.Nota1PPositiva and P1DataFim.
        /// </summary>
        private string GetSQLPeriodos(int periodo, int anoLetivo) 
        {
            var pdoLiteral = periodo + "P";
            var pdoNum = "P" + periodo;

            var sql = @" select  distinct
    '" + pdoLiteral + @"_' + cast(lN.PK_LinhaMatriculaNotasIntercalares as varchar) 'ERPPK_AVALIACAO',
    m.FK_Aluno 'ERPPK_ALUNO',
    t.AnoLectivo 'ANO_LECTIVO_MATRICULA',
    '" + pdoNum + @"I1' 'COD_PERIODO',
    '" + periodo + @"º Periodo Intercalar 1' 'NOME_PERIODO',
    'CII1' 'COD_TIPO_AVALIACAO',
    'Classificação Interna Intercalar 1' 'NOME_TIPO_AVALIACAO',
    'CII1' 'COD_AVALIACAO',
    'Classificação Interna Intercalar 1' 'NOME_AVALIACAO',
    convert(datetime," + pdoNum + @"DataFim, 102) 'DATA_AVALIACAO',
    'REG_' + cast(D.PK_Disciplina as varchar) 'COD_DISCIPLINA',
    d.NomeExtenso 'NOME_DISCIPLINA',
    ln.Nota" + pdoLiteral + @" 'RESULTADO_AVALIACAO', ";

            // Only period 3 fills the result from TransitaAno, with 1 as 'Passou' and 0 as
            // 'Reprovou'. Periods 1 and 2 put empty strings there, so the columns still line up.
            if(periodo == 3)
            {
                sql += @" cast(lm.TransitaAno as varchar(max)) 'COD_RESULTADO_AVALIACAO',  CASE lm.TransitaAno WHEN 1 THEN 'Passou' WHEN 0 THEN 'Reprovou' END 'NOME_RESULTADO_AVALIACAO', ";
            }
            else
            {
                sql += @"   ''  'COD_RESULTADO_AVALIACAO',    ''  'NOME_RESULTADO_AVALIACAO', ";
            }
                    
    
            

            // The teacher is the lowest FK_Professor for the offer shift, or null when there is
            // none. Grades that are null, empty or end in ')' are dropped. Only years present in
            // the identity database's D_AnoLectivo are kept.
            sql += @"   OP.FK_Professor 'ERPPK_PROF_AVALIACAO',
    'N' 'AVALIACAO_OFICIAL',
    ''  'OBS_AVALIACAO',
    cast(ln.Nota" + pdoLiteral + @"Positiva as varchar) 'NOTA_POSITIVA',
    case ln.Nota" + pdoLiteral + @"Positiva when 1 then '0'  when null then null when 0 then '1' end 'NOTA_NEGATIVA'
from " + dbAluno + @"M_Matricula M
    inner join " + dbAluno + @"M_LinhaMatricula LM on LM.FK_Matricula = M.PK_Matricula
    inner join " + dbAluno + @"M_Turma T on M.FK_Turma = T.PK_Turma
    inner join " + dbAluno + @"M_LinhaMatriculaNotasIntercalares LN on ln.FK_LinhaMatricula = LM.PK_LinhaMatricula
    inner join " + dbAluno + @"M_OfertaTurno OT on OT.PK_OfertaTurno = lm.FK_OfertaTurno
    inner join " + dbAluno + @"M_OfertaCurricular OC on Oc.PK_OfertaCurricular = OT.FK_OfertaCurricular
    inner join " + dbAluno + @"C_MatrizCurricular MC on MC.PK_MatrizCurricular = OC.FK_MatrizCurricular
    inner join " + dbAluno + @"C_Disciplina D on D.PK_Disciplina = MC.FK_Disciplina
    left join " + dbAluno + @"M_OfertaProfessor OP on OP.FK_OfertaTurno = OT.PK_OfertaTurno and OP.FK_Professor = (select min(FK_Professor) from " + dbAluno + @"M_OfertaProfessor where FK_OfertaTurno = OT.PK_OfertaTurno)
    inner join " + dbIdent + @"D_AnoLectivo AL on t.AnoLectivo = AL.Ano
where t.AnoLectivo = " + anoLetivo + @" and ln.Nota" + pdoLiteral + @" is not null and ln.Nota"+ pdoLiteral + @" not like '%)' and ln.Nota" + pdoLiteral + @" <> ''";

            return sql;
        }
    }
}
