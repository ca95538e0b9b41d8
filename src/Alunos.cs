/*
 * Builds a CSV export of student identity data for a chosen set of student keys. The constructor
 * turns the key list into a fragment through Utils.BuildIn. GetSQL appends that fragment after
 * "where PK_IdentAluno in", in a query that joins the student table with lookup tables held in a
 * second, configuration database. GetCSV runs the query on the AlunosCore database, lets
 * Config.DataTransformer reshape the table when one is set, and passes the result to
 * Utils.CriaCSV.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using InovarMais.Core;

namespace selneLor
{
    public class Alunos
    {
        /// <summary>
        /// Set only by the constructor and inserted verbatim into the SQL text, so it has to be a
        /// valid list for an IN clause.
        /// </summary>
        string strIds { get; set; }

        public Alunos(List<int> lPkAlunos)
        {
            this.strIds = Utils.BuildIn(lPkAlunos);
        }

        public string GetCSV()
        {
            // No parameters are bound; the keys travel inside the query text built by GetSQL.
            DataTable dg = SQL.Q(Shared.BdItem.AlunosCore, GetSQL(), SQL.EmptyParam);

            if (dg.Rows.Count == 0)
            {
                // When no student matches, the result is an empty string and the transformer is
                // not called.
                return "";
            }

            if (Config.DataTransformer != null)
            {
                // The transformer receives the tag "Alunos" and its returned table replaces dg, so
                // any columns it adds or removes reach the CSV.
                dg = Config.DataTransformer(dg, "Alunos");
            }

            return Utils.CriaCSV(dg, 0);
        }

        private string GetSQL()
        {
            // Each table is prefixed with its database name and the dbo schema, so one query can
            // read both databases over a single connection.
            string dbAluno = SQL.GetBdName(Shared.BdItem.AlunosCore) + ".dbo.";
            string dbProfConfig = SQL.GetBdName(Shared.BdItem.ProfConfig) + ".dbo.";

            // Column aliases become the CSV headers. Left joins keep a student whose lookup codes
            // match nothing, and missing parent data turn into 99999 (999999 for jobs) and 'SEM
            // DADOS'. Address line breaks become spaces and semicolons become commas. A missing
            // postal code becomes '0000-000'; Codigo null with CP3 '123' gives '0000-123'.
            return @"
select 
    PK_IdentAluno 'ERPPK_ALUNO', 
    NumeroProcesso 'NR_ALUNO', 
    NOME 'NOME_ALUNO', 
    NFiscal 'NIF_ALUNO', 
    SEXO 'SEXO_ALUNO', 
    CONVERT(datetime, NASCIMENTO, 102) 'DATA_NASC_ALUNO', 
    ID_Nacionalidade 'NACIONALIDADE_COD_PAIS_ALUNO', 
    NAC.Nacionalidade 'NACIONALIDADE_NOME_PAIS_ALUNO', 
    ID_NaturalidadePais 'NATURALIDADE_COD_PAIS_ALUNO', 
    NAT.Nacionalidade 'NATURALIDADE_NOME_PAIS_ALUNO',
    REPLACE(REPLACE(REPLACE(RESIDENCIA, CHAR(13), ' '), CHAR(10), ' '), ';', ',') 'MORADA_ALUNO', 
    isnull(CP.Codigo,'0000') +'-' + isnull(cp.CP3, '000') 'MORADA_CPOSTAL_ALUNO', 
    CP.Localidade 'MORADA_CPOSTAL_DESC_ALUNO', 
    '' 'MORADA_COD_PAIS_ALUNO', 
    '' 'MORADA_NOME_PAIS_ALUNO', 
    EMAIL 'MAIL_ALUNO', 
    TELEFONE1 'TELEFONE_ALUNO', 
    SubsidioEntidade 'COD_SEG_SOCIAL', 
    AF.Descricao 'NOME_SEG_SOCIAL', 
    isnull(SubsidioNumero, '') 'NR_SEG_SOCIAL',
    
    isnull(Codigo_Nivel_Mae, 99999) 'COD_FORM_ACADEMICA_MAE', 
    isnull(FAM.FormacaoAcademica, 'SEM DADOS') 'NOME_FORM_ACADEMICA_MAE', 
    isnull(Codigo_Socio_Mae, 999999) 'COD_EMPREGO_MAE', 
    isnull(PFM.Profissao,'SEM DADOS') 'NOME_EMPREGO_MAE', 
    isnull(PCM.CodClasseProf, 99999) 'COD_AREA_PROFISSIONAL_MAE', 
    isnull(PCM.Classe_Profissao, 'SEM DADOS') 'NOME_AREA_PROFISSIONAL_MAE', 
    isnull(ID_SituacaoEmp_Mae, 99999) 'COD_STATUS_EMPREGO_MAE', 
    isnull(SEM.SituacaoEmp, 'SEM DADOS') 'NOME_STATUS_EMPREGO_MAE',

	isnull(Codigo_Nivel_Pai, 99999) 'COD_FORM_ACADEMICA_PAI', 
    isnull(FAP.FormacaoAcademica, 'SEM DADOS') 'NOME_FORM_ACADEMICA_PAI', 
    isnull(Codigo_Socio_Pai, 999999) 'COD_EMPREGO_PAI', 
    isnull(PFP.Profissao,'SEM DADOS') 'NOME_EMPREGO_PAI', 
    isnull(PCP.CodClasseProf, 99999) 'COD_AREA_PROFISSIONAL_PAI', 
    isnull(PCP.Classe_Profissao, 'SEM DADOS') 'NOME_AREA_PROFISSIONAL_PAI', 
    isnull(ID_SituacaoEmp_Pai, 99999) 'COD_STATUS_EMPREGO_PAI', 
    isnull(SEP.SituacaoEmp, 'SEM DADOS') 'NOME_STATUS_EMPREGO_PAI' 
from " + dbAluno + @"I_IdentAluno  
    left join " + dbProfConfig + @"Nacionalidade_MISI NAC ON NAC.PK_NacionalidadeMISI = ID_Nacionalidade 
    left join " + dbProfConfig + @"Nacionalidade_MISI NAT ON NAT.PK_NacionalidadeMISI = ID_NaturalidadePais
    left join " + dbProfConfig + @"T_CODIGOS_POSTAIS CP ON cp.ID = ID_Codigo_Postal 
    left join " + dbProfConfig + @"TipoAbonoFamilia AF ON AF.PK_TipoAbonoFamilia = SubsidioEntidade 
    
    left join " + dbProfConfig + @"FormacaoAcademica_MISI FAM ON FAM.PK_FormacaoAcademicaMISI  = Codigo_Nivel_Mae 
    left join " + dbProfConfig + @"Profissao_MISI PFM ON PFM.PK_ProfissaoMISI = Codigo_Socio_Mae 
    left join " + dbProfConfig + @"ClasseProfissao_MISI PCM ON PCM.PK_ClasseProfissaoMISI = PFM.Classe_id 
    left join " + dbProfConfig + @"SituacaoEmprego_MISI SEM ON SEM.PK_SituacaoEmpregoMISI = ID_SituacaoEmp_Mae 

	left join " + dbProfConfig + @"FormacaoAcademica_MISI FAP ON FAP.PK_FormacaoAcademicaMISI  = Codigo_Nivel_Pai 
    left join " + dbProfConfig + @"Profissao_MISI PFP ON PFP.PK_ProfissaoMISI = Codigo_Socio_Pai 
    left join " + dbProfConfig + @"ClasseProfissao_MISI PCP ON PCP.PK_ClasseProfissaoMISI = PFP.Classe_id 
    left join " + dbProfConfig + @"SituacaoEmprego_MISI SEP ON SEP.PK_SituacaoEmpregoMISI = ID_SituacaoEmp_Pai 

where PK_IdentAluno in " + strIds;
        }
    }
}
