/*
 * Builds a CSV of guardian records for a given set of guardian keys from the regular school
 * database, with lookup data joined in from the professional-general database. The constructor
 * turns the key list into an SQL IN list once. GetCSV then runs the query that GetSQL composes
 * around that list and formats the resulting rows.
 */
using InovarMais.Core;
using System;
using System.Collections.Generic;
using System.Data;

namespace selneLor
{
    public class EncarregadosEducacao
    {
        /// <summary>
        /// Pre-built IN clause text from Utils.BuildIn, inserted verbatim after "IN" in the WHERE
        /// clause of GetSQL.
        /// </summary>
        string strIds { get; set; }

        public EncarregadosEducacao(List<int> lPKEE)
        {
            strIds = Utils.BuildIn(lPKEE);
        }

        /// <summary>
        /// Returns an empty string when no guardian matches, so the caller's newline join still
        /// gets a value.
        /// </summary>
        public String GetCSV()
        {
            DataTable dt = SQL.Q(Shared.BdItem.RegularGeral, GetSQL(), SQL.EmptyParam);

            if(dt.Rows.Count == 0)
            {
                return "";
            }
            else
            {
                return Utils.CriaCSV(dt);
            }
        }

        public string GetSQL()
        {
            // The query reads tables from two databases, so every table name is prefixed with its
            // database name plus ".dbo.".
            string baseADatosReg = SQL.GetBdName(Shared.BdItem.RegularGeral) + ".dbo.";
            string baseADatosProf = SQL.GetBdName(Shared.BdItem.ProfissionalGeral) + ".dbo.";
            // Keys are prefixed 'REG_' to keep them apart from the 'PROF_' keys of
            // EncarregadosEducacaoPro. SEXO_EE maps odd Tipo codes 1–7 to 'M', even codes 2–8 to
            // 'F', 9 to '', and any other code to NULL. When a lookup join finds no row, codes
            // fall back to 99999 or 999999 and names to 'SEM DADOS'. A postal code with no CP3
            // becomes, for example, Codigo '4700' → '4700-000'.
            string sql = $@"
SELECT  
    'REG_' + cast(PK_EncarregadoEducacao as varchar) 'ERPPK_EE',
    Nome 'NOME_EE', 
    NIF 'NIF_EE', 
    p.Descricao 'PARENTESCO_EE', 
    CASE Tipo WHEN 1 THEN 'M' WHEN 2 THEN 'F' WHEN 3 THEN 'M' WHEN 4 THEN 'F' WHEN 5 THEN  'M' WHEN 6 THEN 'F' WHEN 7 THEN 'M' WHEN 8 THEN 'F' WHEN 9 THEN '' END 'SEXO_EE', 
    '' 'DATA_NASC_EE', 
    FK_Naturalidade 'NATURALIDADE_COD_PAIS_EE', 
    N.Nacionalidade 'NATURALIDADE_NOME_PAIS_EE', 
    Residencia 'MORADA_EE', 
    CP.Codigo + '-' + ISNULL(CP.CP3,'000')  'MORADA_CPOSTAL_EE', 
    CP.Localidade 'MORADA_CPOSTAL_DESC_EE', 
    '' 'MORADA_COD_PAIS_EE', 
    '' 'MORADA_NOME_PAIS_EE',
    EMAIL 'MAIL_EE', 
    Telefone 'TELEFONE_EE', 
    isnull(FK_FormacaoProfissional, 99999) 'COD_FORM_ACADEMICA_EE', 
    isnull(FA.FormacaoAcademica, 'SEM DADOS') 'NOME_FORM_ACADEMICA_EE', 
    isnull(FK_Profissao, 999999) 'COD_EMPREGO_EE', 
    isnull(PF.Profissao,'SEM DADOS') 'NOME_EMPREGO_EE', 
    isnull(PC.CodClasseProf, 99999) 'COD_AREA_PROFISSIONAL_EE', 
    isnull(PC.Classe_Profissao, 'SEM DADOS') 'NOME_AREA_PROFISSIONAL_EE', 
    isnull(SE.CodSitEmp, 99999) 'COD_STATUS_EMPREGO_EE', 
    isnull(SE.SituacaoEmp, 'SEM DADOS') 'NOME_STATUS_EMPREGO_EE' 
FROM {baseADatosReg}D_EncarregadoEducacao  
    LEFT JOIN {baseADatosReg}U_Parentesco P on P.PK_Parentesco = Tipo 
    LEFT JOIN {baseADatosProf}Nacionalidade_MISI N ON PK_NacionalidadeMISI = FK_Naturalidade 
    LEFT JOIN {baseADatosProf}T_CODIGOS_POSTAIS CP ON cp.ID = FK_CodigoPostal 
    LEFT JOIN {baseADatosProf}FormacaoAcademica_MISI FA ON FA.PK_FormacaoAcademicaMISI  = FK_FormacaoProfissional 
    LEFT JOIN {baseADatosProf}Profissao_MISI PF ON PF.PK_ProfissaoMISI = FK_Profissao 
    LEFT JOIN {baseADatosProf}ClasseProfissao_MISI PC ON PC.PK_ClasseProfissaoMISI = PF.Classe_id 
    LEFT JOIN {baseADatosProf}SituacaoEmprego_MISI SE ON SE.PK_SituacaoEmpregoMISI = FK_SituacaoEmprego 
WHERE PK_EncarregadoEducacao IN {strIds}";

            return sql;
        }
    }
}
