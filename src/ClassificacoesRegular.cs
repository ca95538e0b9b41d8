/*
 * Gathers regular-course grades for one school year into a single list of CSV rows. It does this
 * by running several SQL queries for the student database and joining their results. GetCSV calls
 * the builders in a fixed order: exams from D_RegistoExames, secondary exams, internal final
 * grades, final grades, and then periods 1 to 3. Each builder's query returns the same twenty
 * columns in the same order, so all rows fit one layout. The two fields set in the constructor
 * hold database prefixes that some queries put in front of table names.
 */
using InovarMais.Core;
using InovarMais.Core.Shared;
using System.Collections.Generic;
using System.Linq;

namespace selneLor
{
    public class ClassificacoesRegular
    {
        /// <summary>
        /// Student database name followed by ".dbo.", used as a prefix in queries that qualify
        /// their tables.
        /// </summary>
        private string dbAluno { get; set; }
        /// <summary>
        /// Identity database prefix. In this class it is used only to join D_AnoLectivo in the
        /// period query.
        /// </summary>
        private string dbIdent { get; set; }

        public ClassificacoesRegular() 
        {
            dbAluno = SQL.GetBdName(BdItem.BdAluno) + ".dbo.";
            dbIdent = SQL.GetBdName(BdItem.BdIdent) + ".dbo.";
        }

        /// <summary>
        /// Adds the rows of each query in order. A null result from GetCSV2 is skipped, so one
        /// empty query does not stop the others from contributing.
        /// </summary>
        public List<string> GetCSV(int anoLetivo)
        {
            var csv = new List<string>();

            var csvEx = Utils.GetCSV2(BdItem.BdAluno, GetSQLExames(anoLetivo));
            // The first non-null result becomes the accumulator, so the later AddRange calls
            // extend the list that GetCSV2 returned. If that result is null, the empty list
            // created above is used instead.
            if (csvEx != null)
            { csv = csvEx; }

            csvEx = Utils.GetCSV2(BdItem.BdAluno, GetSQLExamesSecundario(anoLetivo));
            if (csvEx != null)
            { csv.AddRange(csvEx); }

            csvEx = Utils.GetCSV2(BdItem.BdAluno, GetSQLAvaliacaoInternaFinal(anoLetivo));
            if (csvEx != null)
            { csv.AddRange(csvEx); }

            csvEx = Utils.GetCSV2(BdItem.BdAluno, GetSQLAvaliacaoFinal(anoLetivo));
            if (csvEx != null)
            { csv.AddRange(csvEx); }

            // Periods 1, 2 and 3; the condition i < 4 stops the loop after the third period.
            for (int i = 1; i < 4; i++)
            {
                csvEx = Utils.GetCSV2(BdItem.BdAluno, GetSQLPeriodos(i, anoLetivo));
                if (csvEx != null)
                { csv.AddRange(csvEx); }
            }            
        
            return csv;
        }


        /// <summary>
        /// Builds the internal-grade query for one period by putting the period number into column
        /// names. For periodo 2, pdoLiteral is "2P" and pdoNum is "P2". The query then reads
        /// ln.Nota2P, ln.Nota2PPositiva and P2DataFim, emits COD_PERIODO "P2", and produces keys
        /// such as "2P_15".
        /// </summary>
        private string GetSQLPeriodos(int periodo, int anoLetivo) 
        {
            var pdoLiteral = periodo + "P";
            var pdoNum = "P" + periodo;

            // distinct removes identical rows that the join chain can produce for the same grade
            // line. The key prefix comes from pdoLiteral, which keeps keys for each period apart
            // even though they come from the same PK_LinhaMatriculaNota.
            var sql = @" select distinct
    '" + pdoLiteral + @"_' + cast(lN.PK_LinhaMatriculaNota as varchar) 'ERPPK_AVALIACAO',
    m.FK_Aluno 'ERPPK_ALUNO',
    t.AnoLectivo 'ANO_LECTIVO_MATRICULA',
    '" + pdoNum + @"' 'COD_PERIODO',
    '" + periodo + @"º Periodo' 'NOME_PERIODO',
    'CI' 'COD_TIPO_AVALIACAO',
    'Classificação Interna' 'NOME_TIPO_AVALIACAO',
    'CI' 'COD_AVALIACAO',
    'Classificação Interna' 'NOME_AVALIACAO',
    convert(datetime," + pdoNum + @"DataFim, 102) 'DATA_AVALIACAO',
    'REG_' + cast(D.PK_Disciplina as varchar) 'COD_DISCIPLINA',
    d.NomeExtenso 'NOME_DISCIPLINA',
    ln.Nota" + pdoLiteral + @" 'RESULTADO_AVALIACAO', ";

            // Only the third period reports year progression. TransitaAno 1 becomes 'Passou', 0
            // becomes 'Reprovou', and any other value leaves the name null.
            if(periodo == 3)
            {
                sql += @" cast(lm.TransitaAno as varchar(max)) 'COD_RESULTADO_AVALIACAO',  CASE lm.TransitaAno WHEN 1 THEN 'Passou' WHEN 0 THEN 'Reprovou' END 'NOME_RESULTADO_AVALIACAO', ";
            }
            else
            {
                // Periods 1 and 2 put empty strings in the same two columns, so their column list
                // matches the third period's query.
                sql += @"   ''  'COD_RESULTADO_AVALIACAO',    ''  'NOME_RESULTADO_AVALIACAO', ";
            }
                    
    
            

            // The teacher is the lowest FK_Professor on the offer shift. The left join keeps
            // grades from shifts with no teacher and gives them a null teacher. NOTA_NEGATIVA
            // inverts the positive flag: 1 gives '0' and 0 gives '1'. The inner join on
            // D_AnoLectivo keeps only years listed there. The WHERE clause drops grades that are
            // null, empty or end in ')'. The year and period are integers joined straight into the
            // text.
            sql += @"   OP.FK_Professor 'ERPPK_PROF_AVALIACAO',
    'N' 'AVALIACAO_OFICIAL',
    '' 'OBS_AVALIACAO',
    cast(ln.Nota" + pdoLiteral + @"Positiva as varchar) 'NOTA_POSITIVA',
    case ln.Nota" + pdoLiteral + @"Positiva when 1 then '0'  when null then null when 0 then '1' end 'NOTA_NEGATIVA'
from " + dbAluno + @"M_Matricula M
    inner join " + dbAluno + @"M_LinhaMatricula LM on LM.FK_Matricula = M.PK_Matricula
    inner join " + dbAluno + @"M_Turma T on M.FK_Turma = T.PK_Turma
    inner join " + dbAluno + @"M_LinhaMatriculaNotas LN on ln.FK_LinhaMatricula = LM.PK_LinhaMatricula
    inner join " + dbAluno + @"M_OfertaTurno OT on OT.PK_OfertaTurno = lm.FK_OfertaTurno
    inner join " + dbAluno + @"M_OfertaCurricular OC on Oc.PK_OfertaCurricular = OT.FK_OfertaCurricular
    inner join " + dbAluno + @"C_MatrizCurricular MC on MC.PK_MatrizCurricular = OC.FK_MatrizCurricular
    inner join " + dbAluno + @"C_Disciplina D on D.PK_Disciplina = MC.FK_Disciplina
    left join " + dbAluno + @"M_OfertaProfessor OP on OP.FK_OfertaTurno = OT.PK_OfertaTurno and OP.FK_Professor = (select min(FK_Professor) from " + dbAluno + @"M_OfertaProfessor where FK_OfertaTurno = OT.PK_OfertaTurno)
    inner join " + dbIdent + @"D_AnoLectivo AL on t.AnoLectivo = AL.Ano
where t.AnoLectivo = " + anoLetivo + @" and ln.Nota" + pdoLiteral + @" is not null and ln.Nota"+ pdoLiteral + @" not like '%)' and ln.Nota" + pdoLiteral + @" <> ''";

            return sql;
        }


        /// <summary>
        /// Builds the CIF rows. There is one row per secondary grade line whose Nota_CIF is present
        /// and is neither '0' nor empty. Each key is "CIF_" plus PK_LinhaMatriculaNota, so "CIF_15"
        /// sits beside the period key "1P_15" without clashing. The table names are unqualified, so
        /// they resolve against the connection's current database. NOTA_POSITIVA and NOTA_NEGATIVA
        /// are fixed at '1' and '0', and the period and date are left empty.
        /// </summary>
        private string GetSQLAvaliacaoInternaFinal(int anoLetivo)
        {
            var sql = @"
select 
    'CIF_' + cast(lN.PK_LinhaMatriculaNota as varchar) 'ERPPK_AVALIACAO',
    m.FK_Aluno 'ERPPK_ALUNO',
    t.AnoLectivo 'ANO_LECTIVO_MATRICULA',
    '' 'COD_PERIODO',
    '' 'NOME_PERIODO',
    'CIF' 'COD_TIPO_AVALIACAO',
    'Classificação Interna Final' 'NOME_TIPO_AVALIACAO',
    'CIF' 'COD_AVALIACAO',
    'Classificação Interna Final' 'NOME_AVALIACAO',
    '' 'DATA_AVALIACAO',
    'REG_' + cast(D.PK_Disciplina as varchar) 'COD_DISCIPLINA',
    d.NomeExtenso 'NOME_DISCIPLINA',
    LMNS.Nota_CIF 'RESULTADO_AVALIACAO',
    '' 'COD_RESULTADO_AVALIACAO',
    '' 'NOME_RESULTADO_AVALIACAO',
    OP.FK_Professor 'ERPPK_PROF_AVALIACAO',
    'N' 'AVALIACAO_OFICIAL',
    '' 'OBS_AVALIACAO',
    '1' 'NOTA_POSITIVA',
    '0' 'NOTA_NEGATIVA'
from M_Matricula M
    join M_LinhaMatricula LM on LM.FK_Matricula = M.PK_Matricula
    join M_OfertaTurno OT on OT.PK_OfertaTurno = lm.FK_OfertaTurno
    join M_Turma T on M.FK_Turma = T.PK_Turma
    join M_LinhaMatriculaNotas LN on ln.FK_LinhaMatricula = LM.PK_LinhaMatricula
    join (
        select FK_LinhaMatriculaNotas, Nota_CIF 
        from M_LinhaMatriculaNotasSecundario 
        where Nota_CIF is not null and Nota_CIF <> '0' and Nota_CIF <> '') LMNS 
        on LMNS.FK_LinhaMatriculaNotas = LN.PK_LinhaMatriculaNota
    join M_OfertaCurricular OC on Oc.PK_OfertaCurricular = OT.FK_OfertaCurricular
    join C_MatrizCurricular MC on MC.PK_MatrizCurricular = OC.FK_MatrizCurricular
    join C_Disciplina D on D.PK_Disciplina = MC.FK_Disciplina
    left join M_OfertaProfessor OP on OP.FK_OfertaTurno = OT.PK_OfertaTurno and OP.FK_Professor = (select min(FK_Professor) from M_OfertaProfessor where FK_OfertaTurno = OT.PK_OfertaTurno)
where t.AnoLectivo = {0}";

            // The year is the only value substituted, through placeholder {0}.
            return string.Format(sql, anoLetivo);
        }

        /// <summary>
        /// Has the same shape as the CIF query, but reads Nota_CFD, uses the "CF_" key prefix, and
        /// qualifies every table through placeholder {0}.
        /// </summary>
        private string GetSQLAvaliacaoFinal(int anoLetivo)
        {
            // The subquery removes null, '0' and empty Nota_CFD values before the join. A grade
            // line without a usable final grade therefore produces no row.
            var sql = @"
select 
    'CF_' + cast(lN.PK_LinhaMatriculaNota as varchar) 'ERPPK_AVALIACAO',
    m.FK_Aluno 'ERPPK_ALUNO',
    t.AnoLectivo 'ANO_LECTIVO_MATRICULA',
    '' 'COD_PERIODO',
    '' 'NOME_PERIODO',
    'CF' 'COD_TIPO_AVALIACAO',
    'Classificação Final' 'NOME_TIPO_AVALIACAO',
    'CF' 'COD_AVALIACAO',
    'Classificação Final' 'NOME_AVALIACAO',
    '' 'DATA_AVALIACAO',
    'REG_' + cast(D.PK_Disciplina as varchar) 'COD_DISCIPLINA',
    d.NomeExtenso 'NOME_DISCIPLINA',
    LMNS.Nota_CFD 'RESULTADO_AVALIACAO',
    '' 'COD_RESULTADO_AVALIACAO',
    '' 'NOME_RESULTADO_AVALIACAO',
    OP.FK_Professor 'ERPPK_PROF_AVALIACAO',
    'N' 'AVALIACAO_OFICIAL',
    '' 'OBS_AVALIACAO',
    '1' 'NOTA_POSITIVA',
    '0' 'NOTA_NEGATIVA'
from {0}M_Matricula M
    join {0}M_LinhaMatricula LM on LM.FK_Matricula = M.PK_Matricula
    join {0}M_OfertaTurno OT on OT.PK_OfertaTurno = lm.FK_OfertaTurno
    join {0}M_Turma T on M.FK_Turma = T.PK_Turma
    join {0}M_LinhaMatriculaNotas LN on ln.FK_LinhaMatricula = LM.PK_LinhaMatricula
    join (
        select FK_LinhaMatriculaNotas, Nota_CFD 
        from {0}M_LinhaMatriculaNotasSecundario 
        where Nota_CFD is not null and nota_cfd <> '0' and nota_cfd <> '') LMNS 
        on LMNS.FK_LinhaMatriculaNotas = LN.PK_LinhaMatriculaNota
    join {0}M_OfertaCurricular OC on Oc.PK_OfertaCurricular = OT.FK_OfertaCurricular
    join {0}C_MatrizCurricular MC on MC.PK_MatrizCurricular = OC.FK_MatrizCurricular
    join {0}C_Disciplina D on D.PK_Disciplina = MC.FK_Disciplina
    left join {0}M_OfertaProfessor OP on OP.FK_OfertaTurno = OT.PK_OfertaTurno and OP.FK_Professor = (select min(FK_Professor) from {0}M_OfertaProfessor where FK_OfertaTurno = OT.PK_OfertaTurno)
where t.AnoLectivo = {1}";

            // {0} gets dbAluno, which already ends in ".dbo.", so "{0}M_Matricula" becomes a
            // three-part name. {1} gets the year.
            return string.Format(sql, dbAluno, anoLetivo);
        }



        /// <summary>
        /// Builds secondary exam rows for both exam phases. Phase 1 reads Nota_CE_1_1 and phase 2
        /// reads Nota_CE_2, joined with union all, so a line with both grades gives two rows keyed
        /// "EX1F_" and "EX2F_". A grade passes when it is above 9. For example, 10 gives 'Passou'
        /// with NOTA_POSITIVA 1 and NOTA_NEGATIVA 0, while 9 gives 'Reprovou' with the flags
        /// reversed. ISNULL(..., 0) &gt; 0 drops missing and zero grades. Rows are marked official
        /// with 'S' and have an empty teacher column.
        /// </summary>
        private string GetSQLExamesSecundario(int anoLetivo)
        {
            var sql = @"
select                                                                               
	'EX1F_' + cast(ex.pk_linhamatriculanotassecundario as varchar) 'ERPPK_AVALIACAO',                      
     m.FK_Aluno 'ERPPK_ALUNO',                                                                     
     t.AnoLectivo 'ANO_LECTIVO_MATRICULA',                                                         
     'EX1F' 'COD_PERIODO',                                                                          
     'Exame 1ª Fase' 'NOME_PERIODO',                                                                
     'EX' 'COD_TIPO_AVALIACAO',                                                                     
     'Exame' 'NOME_TIPO_AVALIACAO',                                                                 
     'EX' 'COD_AVALIACAO',                                                                          
     'Exame' 'NOME_AVALIACAO',                                                                      
     '' 'DATA_AVALIACAO',                                            
     'REG_' + cast(d.pk_disciplina as varchar) 'COD_DISCIPLINA',                                      
     d.NomeExtenso 'NOME_DISCIPLINA',                                                               
     ex.Nota_CE_1_1 'RESULTADO_AVALIACAO',                                                          
     case when Nota_CE_1_1 > 9 then 1 else 0 end  'COD_RESULTADO_AVALIACAO',                     
     case when Nota_CE_1_1 > 9 then 'Passou' else 'Reprovou' end  'NOME_RESULTADO_AVALIACAO',    
     '' 'ERPPK_PROF_AVALIACAO',                                                                     
     'S' 'AVALIACAO_OFICIAL',                                                                       
     ''  'OBS_AVALIACAO',                                                                           
     case when Nota_CE_1_1 > 9 then 1 else 0 end 'NOTA_POSITIVA',                                
     case when Nota_CE_1_1 > 9 then 0 else 1 end 'NOTA_NEGATIVA' 
from M_Matricula M                                                                
    join M_LinhaMatricula LM on LM.FK_Matricula = M.PK_Matricula                  
    join M_OfertaTurno OT on OT.PK_OfertaTurno = lm.FK_OfertaTurno                
    join M_Turma T on M.FK_Turma = T.PK_Turma                                     
    join M_LinhaMatriculaNotas LN on ln.FK_LinhaMatricula = LM.PK_LinhaMatricula  
    join M_LinhaMatriculaNotasSecundario ex on ln.PK_LinhaMatriculaNota = ex.fk_linhamatriculanotas
    join M_OfertaCurricular OC on Oc.PK_OfertaCurricular = OT.FK_OfertaCurricular 
    join C_MatrizCurricular MC on MC.PK_MatrizCurricular = OC.FK_MatrizCurricular 
    join C_Disciplina D on D.PK_Disciplina = MC.FK_Disciplina                     
    left join M_OfertaProfessor OP on OP.FK_OfertaTurno = OT.PK_OfertaTurno and OP.FK_Professor = (select min(FK_Professor) from M_OfertaProfessor where FK_OfertaTurno = OT.PK_OfertaTurno)
where t.AnoLectivo = {0} and ISNULL(Nota_CE_1_1, 0) > 0

union all

select                                                                               
	'EX2F_' + cast(ex.pk_linhamatriculanotassecundario as varchar) 'ERPPK_AVALIACAO',                      
     m.FK_Aluno 'ERPPK_ALUNO',                                                                     
     t.AnoLectivo 'ANO_LECTIVO_MATRICULA',                                                         
     'EX2F' 'COD_PERIODO',                                                                          
     'Exame 2ª Fase' 'NOME_PERIODO',                                                                
     'EX' 'COD_TIPO_AVALIACAO',                                                                     
     'Exame' 'NOME_TIPO_AVALIACAO',                                                                 
     'EX' 'COD_AVALIACAO',                                                                          
     'Exame' 'NOME_AVALIACAO',                                                                      
     '' 'DATA_AVALIACAO',                                            
     'REG_' + cast(d.pk_disciplina as varchar) 'COD_DISCIPLINA',                                      
     d.NomeExtenso 'NOME_DISCIPLINA',                                                               
     ex.Nota_CE_2 'RESULTADO_AVALIACAO',                                                          
     case when Nota_CE_2 > 9 then 1 else 0 end  'COD_RESULTADO_AVALIACAO',                     
     case when Nota_CE_2 > 9 then 'Passou' else 'Reprovou' end  'NOME_RESULTADO_AVALIACAO',    
     '' 'ERPPK_PROF_AVALIACAO',                                                                     
     'S' 'AVALIACAO_OFICIAL',                                                                       
     ''  'OBS_AVALIACAO',                                                                           
     case when Nota_CE_2 > 9 then 1 else 0 end 'NOTA_POSITIVA',                                
     case when Nota_CE_2 > 9 then 0 else 1 end 'NOTA_NEGATIVA' 
from M_Matricula M                                                                
    join M_LinhaMatricula LM on LM.FK_Matricula = M.PK_Matricula                  
    join M_OfertaTurno OT on OT.PK_OfertaTurno = lm.FK_OfertaTurno                
    join M_Turma T on M.FK_Turma = T.PK_Turma                                     
    join M_LinhaMatriculaNotas LN on ln.FK_LinhaMatricula = LM.PK_LinhaMatricula  
    join M_LinhaMatriculaNotasSecundario ex on ln.PK_LinhaMatriculaNota = ex.fk_linhamatriculanotas
    join M_OfertaCurricular OC on Oc.PK_OfertaCurricular = OT.FK_OfertaCurricular 
    join C_MatrizCurricular MC on MC.PK_MatrizCurricular = OC.FK_MatrizCurricular 
    join C_Disciplina D on D.PK_Disciplina = MC.FK_Disciplina                     
    left join M_OfertaProfessor OP on OP.FK_OfertaTurno = OT.PK_OfertaTurno and OP.FK_Professor = (select min(FK_Professor) from M_OfertaProfessor where FK_OfertaTurno = OT.PK_OfertaTurno)
where t.AnoLectivo = {0} and ISNULL(Nota_CE_2, 0) > 0";

            // Both halves of the union use {0}, so the single argument fills in the year twice.
            return string.Format(sql, anoLetivo);
        }

        /// <summary>
        /// Builds exam rows from D_RegistoExames for both phases, keyed by pk_registoExames2_3Ciclo
        /// with "EX1F_" and "EX2F_" prefixes. Here the pass threshold is above 2. A grade of 3
        /// gives 'Passou' and positive flag 1, while a grade of 2 gives 'Reprovou' and negative
        /// flag 1. Only grades above 0 are kept, and each phase produces its own row.
        /// </summary>
        private string GetSQLExames(int anoLetivo)
        {
            // The date comes from DataExame through convert style 102. The subject code uses
            // FK_Disciplina directly with the same "REG_" prefix as the other queries.
            var sql = @"
select distinct 
    'EX1F_' + cast(re.pk_registoExames2_3Ciclo as varchar) 'ERPPK_AVALIACAO',
    RE.FK_Aluno 'ERPPK_ALUNO',
    RE.AnoLectivo 'ANO_LECTIVO_MATRICULA',
    'EX1F' 'COD_PERIODO',
    'Exame 1ª Fase' 'NOME_PERIODO',
    'EX' 'COD_TIPO_AVALIACAO',
    'Exame' 'NOME_TIPO_AVALIACAO',
    'EX' 'COD_AVALIACAO',
    'Exame' 'NOME_AVALIACAO',
    convert(datetime, DataExame, 102) 'DATA_AVALIACAO',
    'REG_' + cast(FK_Disciplina as varchar) 'COD_DISCIPLINA',
    d.NomeExtenso 'NOME_DISCIPLINA',
    NotaExame1Fase 'RESULTADO_AVALIACAO',
    case when NotaExame1Fase > 2 then 1 else 0 end  'COD_RESULTADO_AVALIACAO',
    case when NotaExame1Fase > 2 then 'Passou' else 'Reprovou' end  'NOME_RESULTADO_AVALIACAO',
    '' 'ERPPK_PROF_AVALIACAO',
    'S' 'AVALIACAO_OFICIAL',
    ''  'OBS_AVALIACAO',
    case when NotaExame1Fase > 2 then 1 else 0 end 'NOTA_POSITIVA',
    case when NotaExame1Fase > 2 then 0 else 1 end 'NOTA_NEGATIVA'
from {0}D_RegistoExames RE
    join {0}C_Disciplina D on PK_Disciplina = FK_Disciplina
where AnoLectivo = {1} and NotaExame1Fase > 0 and year(RE.CreatedOn) = {2}

union all

select distinct 
    'EX2F_' + cast(re.pk_registoExames2_3Ciclo as varchar) 'ERPPK_AVALIACAO',
    RE.FK_Aluno 'ERPPK_ALUNO',
    RE.AnoLectivo 'ANO_LECTIVO_MATRICULA',
    'EX2F' 'COD_PERIODO',
    'Exame 2ª Fase' 'NOME_PERIODO',
    'EX' 'COD_TIPO_AVALIACAO',
    'Exame' 'NOME_TIPO_AVALIACAO',
    'EX' 'COD_AVALIACAO',
    'Exame' 'NOME_AVALIACAO',
    convert(datetime, DataExame, 102) 'DATA_AVALIACAO',
    'REG_' + cast(FK_Disciplina as varchar) 'COD_DISCIPLINA',
    d.NomeExtenso 'NOME_DISCIPLINA',
    NotaExame2Fase 'RESULTADO_AVALIACAO',
    case when NotaExame2Fase > 2 then 1 else 0 end  'COD_RESULTADO_AVALIACAO',
    case when NotaExame2Fase > 2 then 'Passou' else 'Reprovou' end  'NOME_RESULTADO_AVALIACAO',
    '' 'ERPPK_PROF_AVALIACAO',
    'S' 'AVALIACAO_OFICIAL',
    ''  'OBS_AVALIACAO',
    case when NotaExame2Fase > 2 then 1 else 0 end 'NOTA_POSITIVA',
    case when NotaExame2Fase > 2 then 0 else 1 end 'NOTA_NEGATIVA'
from {0}D_RegistoExames RE
    join {0}C_Disciplina D on PK_Disciplina = FK_Disciplina
where AnoLectivo = {1} and NotaExame2Fase > 0  and year(RE.CreatedOn) = {2}";
            // {0} is the dbAluno prefix, {1} is the school year, and {2} is anoLetivo + 1, which
            // is compared with the year of CreatedOn. For anoLetivo 2023, only records created
            // during 2024 are kept.
            return string.Format(sql, dbAluno, anoLetivo, anoLetivo+1);
        }


    }
}
