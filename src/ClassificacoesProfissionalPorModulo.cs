/*
 * Builds the per-module grade export from the professional-course database and returns it as a
 * list of CSV rows. GetCSV checks that the database can be reached, then runs the query from
 * GetSQL through Utils.GetCSV2 and copies the rows into a new list. GetSQL puts the identity
 * database name and the school year into a fixed SQL template.
 */
using InovarMais.Core;
using InovarMais.Core.Shared;
using System.Collections.Generic;
using System.Linq;

namespace selneLor
{
    public class ClassificacoesProfissionalPorModulo
    {
        private string dbProf { get; set; }

        public ClassificacoesProfissionalPorModulo() 
        {
            dbProf = SQL.GetBdName(BdItem.BdProfissional) + ".dbo.";
        }

        public List<string> GetCSV(int anoLetivo)
        {
            var csv = new List<string>();
                    
            // If the database cannot be reached, GetCSV returns an empty list and does not try the
            // query.
            if (!SQL.CanConnectTo(BdItem.BdProfissional))
            { return csv; }

            var csvEx = Utils.GetCSV2(BdItem.BdProfissional, GetSQL(anoLetivo));                       
            // If the result is null or empty, csv stays empty. Rows are copied into csv, so the
            // list from GetCSV2 is not the one returned.
            if (csvEx != null && csvEx.Any())
            { csv.AddRange(csvEx); }
                                
            return csv;
        }


        private string GetSQL(int anoLetivo)
        {
            var sql = @"
select 
    'NFM_' + cast(PK_LinhaMatriculaModulo as varchar) 'ERPPK_AVALIACAO_MODULO',  
    PK_IdentAluno 'ERPPK_ALUNO',  
    AnoLectivo 'ANO_LECTIVO_AVALIACAO',  
    'PROF_' + cast(FK_Curso as varchar) 'COD_CURSO', 
	'PROF_' + cast(PK_Disciplina as varchar) 'COD_DISCIPLINA',  
    C_Disciplina.NomeExtenso 'NOME_DISCIPLINA',  
	C_ModuloCurricular.Codigo 'CODIGO_MODULO', 
	M_DistribuicaoModulo.Ordem 'ORDEM_MODULO', 
	C_ModuloCurricular.Designacao 'NOME_MODULO', 
    PT.FK_Professor 'ERPPK_PROF_AVALIACAO',
    M_LinhaMatriculaModulo.Nota 'RESULTADO_AVALIACAO',  
    convert(datetime, M_LinhaMatriculaModulo.DataNota, 102) 'DATA_AVALIACAO',
	M_LinhaMatriculaModulo.NotaPorEquivalencia 'POR_EQUIVALENCIA'
from M_LinhaMatriculaModulo 
	join M_LinhaMatricula on FK_LinhaMatricula = PK_LinhaMatricula 
	join M_Matricula on FK_Matricula = PK_Matricula 
	join M_OfertaTurno on FK_OfertaTurno = PK_OfertaTurno 
	join M_OfertaCurricular on M_OfertaTurno.FK_OfertaCurricular = PK_OfertaCurricular 
	join M_Turma on PK_Turma = FK_Turma
	join M_DistribuicaoModulo on 
		FK_DistribuicaoModulo = PK_DistribuicaoModulo
		and PK_OfertaCurricular = M_DistribuicaoModulo.FK_OfertaCurricular 
	join C_DistribuicaoCurricular on FK_DistribuicaoCurricular = PK_DistribuicaoCurricular 
	join C_MatrizCurricular on PK_MatrizCurricular = FK_MatrizCurricular 
	join C_Disciplina on FK_Disciplina = PK_Disciplina 	
	join C_ModuloCurricular on FK_ModuloCurricular = PK_ModuloCurricular 
	join {0}.dbo.I_IdentAluno on PK_IdentAluno = FK_Aluno 
	left join M_ProfessorTurno PT on PT.FK_OfertaTurno = PK_OfertaTurno
        and DataNota >= PT.Inicio and DataNota <= PT.Fim
where AnoLectivo = {1}
group by
	PK_LinhaMatriculaModulo,  
    PK_IdentAluno,  
    AnoLectivo,  
    FK_Curso,
	PK_Disciplina,  
    C_Disciplina.NomeExtenso,  
	C_ModuloCurricular.Codigo, 
	M_DistribuicaoModulo.Ordem, 
	C_ModuloCurricular.Designacao, 
    PT.FK_Professor,
	M_LinhaMatriculaModulo.Nota,  
    M_LinhaMatriculaModulo.DataNota,
	M_LinhaMatriculaModulo.NotaPorEquivalencia
having M_LinhaMatriculaModulo.Nota <> 0";
         
            // {0} gets the bare identity database name, so the template itself adds ".dbo." before
            // I_IdentAluno. {1} gets the year.
            return string.Format(sql, SQL.GetBdName(BdItem.BdIdent), anoLetivo);
        }
    }
}
