/*
 * Builds the teacher CSV, and the constructor decides the source. If the personnel database MIG3
 * is reachable and its pessoal table has rows, GetCSV joins teacher data to personnel records and
 * fills the academic-qualification columns. Otherwise it reads only the identity database MIG9 and
 * leaves the personnel columns blank. CalculaHabilitacao picks the qualification by testing a
 * teacher's codes from the highest degree downward, using the static code groups and
 * TemHabilitacao. Both queries return the same column names, ending in PK_Pessoal.
 */
using InovarMais.Core;
using InovarMais.Core.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace selneLor
{
    public class Professores
    {
        /// <summary>
        /// Code groups for each degree level. Any code in a group maps to the single code and name
        /// given in CalculaHabilitacao, so 14, 15 or 16 report as 4, Mestrado.
        /// </summary>
        private static List<int> Doutoramento = new List<int> { 5 };
        private static List<int> Mestrado = new List<int> { 4, 14, 15, 16 };
        private static List<int> Pos = new List<int> { 3 };
        private static List<int> Licenciatura = new List<int> { 1, 17, 18, 19 };
        private static List<int> Bacharelato = new List<int> { 2, 20, 21, 22 };

        /// <summary>
        /// Database name prefixes with .dbo. appended, set in the constructor and used to qualify
        /// tables in the queries.
        /// </summary>
        string dbPessoal;
        string dbIdent;

        /// <summary>
        /// True only when MIG3 answered and pessoal returned at least one row. Any exception during
        /// the check leaves it false, which sends GetCSV to the identity-only query.
        /// </summary>
        bool temPessoal;
        public Professores()
        {
            dbIdent = SQL.GetBdName(BdItem.MIG9) + ".dbo.";
            dbPessoal = SQL.GetBdName(BdItem.MIG3) + ".dbo.";
            try
            {
                if (SQL.CanConnectTo(BdItem.MIG3))
                {
                    temPessoal = SQL.Q(BdItem.MIG3, "select pk_pessoal from pessoal", SQL.EmptyParam).Rows.Count > 0;
                }
            }
            catch
            {

            }
        }

        public string GetCSV()
        {
            DataTable dDados;
            if (temPessoal)
            {
                dDados = SQL.Q(BdItem.MIG3, GetSQLDadosDocente(), SQL.EmptyParam);
                // All qualifications of all personnel are loaded once and then filtered per
                // teacher in memory.
                DataTable dadosHabilitacoes = SQL.Q(BdItem.MIG3, GetSQLDadosDocenteHabilitacoes(), SQL.EmptyParam);

                // The query returns these columns as empty literals. They are made writable and
                // widened to 6 and 100 characters before the computed values are stored.
                dDados.Columns["COD_FORM_ACADEMICA_PROF"].ReadOnly = false;
                dDados.Columns["COD_FORM_ACADEMICA_PROF"].MaxLength = 6;
                dDados.Columns["NOME_FORM_ACADEMICA_PROF"].ReadOnly = false;
                dDados.Columns["NOME_FORM_ACADEMICA_PROF"].MaxLength = 100;

                foreach (DataRow row in dDados.Rows)
                {
                    object pkPessoal = row["PK_Pessoal"];

                    // DataTable.Select filters on the row's PK_Pessoal value. A teacher with no
                    // qualification rows keeps the empty code and name.
                    var habsPessoal = dadosHabilitacoes.Select("FK_Pessoal = " + pkPessoal);
                    if (habsPessoal.Count() == 0)
                    {
                        continue;
                    }
                    var tupleCalculado = CalculaHabilitacao(row, habsPessoal);

                    row["COD_FORM_ACADEMICA_PROF"] = tupleCalculado.Item1;
                    row["NOME_FORM_ACADEMICA_PROF"] = tupleCalculado.Item2;
                }

            }
            else
            {
                dDados = SQL.Q(BdItem.MIG9, GetSQLDadosDocenteSemPessoal(), SQL.EmptyParam);
            }

            return Utils.CriaCSV(dDados, 1);
        }

        /// <summary>
        /// Returns the highest qualification found. Degree groups are tested in the order
        /// Doutoramento, Mestrado, Pós, Licenciatura, Bacharelato, then single codes 6 to 11, 13,
        /// 23, 24 and 25, and ("12", "Outra") when nothing matches. For codes {2, 15}, the Mestrado
        /// group matches first and gives ("4", "Mestrado"); for {8, 9} the result is ("8",
        /// "Secundário").
        /// </summary>
        private Tuple<string, string> CalculaHabilitacao(DataRow linhaPessoal, DataRow[] hab)
        {
            // Field<int> needs every Habilitacao value to be a non-null int.
            var lstHabPessoal = hab.Select(row => row.Field<int>("Habilitacao")).ToList();
            var tuple = TemHabilitacao(lstHabPessoal, Doutoramento, "5", "Doutoramento");
            if (tuple != null)
            {
                return tuple;
            }

            tuple = TemHabilitacao(lstHabPessoal, Mestrado, "4", "Mestrado");
            if (tuple != null)
            {
                return tuple;
            }

            tuple = TemHabilitacao(lstHabPessoal, Pos, "3", "Pós graducação");
            if (tuple != null)
            {
                return tuple;
            }

            tuple = TemHabilitacao(lstHabPessoal, Licenciatura, "1", "Licenciatura");
            if (tuple != null)
            {
                return tuple;
            }

            tuple = TemHabilitacao(lstHabPessoal, Bacharelato, "2", "Bacharelato");
            if (tuple != null)
            {
                return tuple;
            }

            // Codes outside the groups are checked one by one, lower codes first, so {9, 25} gives
            // 9.
            if (lstHabPessoal.Contains(6))
            {
                return Tuple.Create("6", "Diploma de Estudos Superiores Especializados");
            }

            if (lstHabPessoal.Contains(7))
            {
                return Tuple.Create("7", "Magistério Primário/Educadores de Infância");
            }

            if (lstHabPessoal.Contains(8))
            {
                return Tuple.Create("8", "Secundário");
            }

            if (lstHabPessoal.Contains(9))
            {
                return Tuple.Create("9", "Básico (3º ciclo)");
            }

            if (lstHabPessoal.Contains(10))
            {
                return Tuple.Create("10", "Básico (2º ciclo)");
            }

            if (lstHabPessoal.Contains(11))
            {
                return Tuple.Create("11", " Básico (1º ciclo)");
            }
            if (lstHabPessoal.Contains(13))
            {
                return Tuple.Create("13", "Sem Habilitação");
            }

            if (lstHabPessoal.Contains(23))
            {
                return Tuple.Create("23", "Outros + Formação Complementar");
            }

            if (lstHabPessoal.Contains(24))
            {
                return Tuple.Create("24", "Curso de Estudos Superiores Especializados");
            }

            if (lstHabPessoal.Contains(25))
            {
                return Tuple.Create("25", "Curso de Promotora em Educação de Infância");
            }

            // Reached for an empty list or for codes that match nothing, such as 12 or anything
            // above 25.
            return Tuple.Create("12", "Outra");
        }

        /// <summary>
        /// Returns the given code and name when lhab shares any value with lstCodigos, otherwise
        /// null. Intersect never returns null, so only the count test decides the result.
        /// </summary>
        private static Tuple<string, string> TemHabilitacao(List<int> lhab, List<int> lstCodigos, string codHab, string descrHab)
        {
            var interseçao = lhab.Intersect(lstCodigos);
            if (interseçao == null || interseçao.Count() == 0)
            {
                return null;
            }

            return Tuple.Create(codHab, descrHab);
        }

        /// <summary>
        /// Matches teacher rows from MIG9 to personnel records by NIF. A non-numeric
        /// NumeroContribuinte is replaced by -9999, so a non-numeric value is never compared with
        /// P.CF. The inner joins drop teachers that lack a postal code, vinculo or category. The
        /// postal code is written as Codigo-CP3, with 000 when CP3 is null, so 4000 and null give
        /// 4000-000.
        /// </summary>
        private string GetSQLDadosDocente()
        {
            return $@"
select 
    PK_Professor 'ERPPK_PROF', DP.Nome 'NOME_PROF', DP.NumeroContribuinte 'NIF_PROF', 
    P.Sexo 'SEXO_PROF', CONVERT(datetime, P.DATA_NAS, 102) 'DATA_NASC_PROF', '' 'NATURALIDADE_COD_PAIS_PROF', 
    '' 'NATURALIDADE_NOME_PAIS_PROF', P.MORADA 'MORADA_PROF', CP.Codigo + '-' + ISNULL(CP.CP3, '000')  'MORADA_CPOSTAL_PROF', 
    CP.Localidade 'MORADA_CPOSTAL_DESC_PROF', '' 'MORADA_COD_PAIS_PROF', '' 'MORADA_NOME_PAIS_PROF', 
    DP.EMAIL 'MAIL_PROF', DP.Telefone 'TELEFONE_PROF', '' 'COD_FORM_ACADEMICA_PROF', 
    '' 'NOME_FORM_ACADEMICA_PROF', '' 'COD_AREA_PROFISSIONAL_PROF', '' 'NOME_AREA_PROFISSIONAL_PROF', 
    AC.PK_MEAcessos 'COD_VINCULO_PROF', AC.VinculoContinente 'NOME_VINCULO_PROF', P.DATAINIC 'DATA_INICIO_VINCULO_PROF', 
    ID_Categoria 'COD_STATUS_VINCULO_PROF', CPP.CATEGORIA 'NOME_STATUS_VINCULO_PROF',GR 'GRUPO_DOCENCIA', P.PK_Pessoal 
from {this.dbIdent}D_Professor DP 
join {this.dbPessoal}Pessoal P ON P.CF = case when isnumeric(NumeroContribuinte) = 1 then NumeroContribuinte else -9999 end 
join {this.dbPessoal}T_CODIGOS_POSTAIS CP ON CP.PK_CodigoPostal = P.ID_CodPostal 
    join {this.dbPessoal}ME_Acessos AC ON AC.PK_MEAcessos = Vinculo 
    join {this.dbPessoal}CategoriaProfissional CPP ON CPP.PK_CategoriaProfissional = ID_Categoria "; 
        } 


        /// <summary>
        /// Fallback query with the same column names and order as GetSQLDadosDocente, with the
        /// personnel fields blank. Joining D_ProfessorGrupo gives one row per teacher and group,
        /// and teachers with no group are left out.
        /// </summary>
        private string GetSQLDadosDocenteSemPessoal()
        {
            return $@"
select  
    PK_Professor 'ERPPK_PROF', DP.Nome 'NOME_PROF', DP.NumeroContribuinte 'NIF_PROF',  
    '' 'SEXO_PROF', '' 'DATA_NASC_PROF', '' 'NATURALIDADE_COD_PAIS_PROF',  
    '' 'NATURALIDADE_NOME_PAIS_PROF', '' 'MORADA_PROF', ''  'MORADA_CPOSTAL_PROF', 
    '' 'MORADA_CPOSTAL_DESC_PROF', '' 'MORADA_COD_PAIS_PROF', '' 'MORADA_NOME_PAIS_PROF', 
    DP.EMAIL 'MAIL_PROF', DP.Telefone 'TELEFONE_PROF', '' 'COD_FORM_ACADEMICA_PROF', 
    '' 'NOME_FORM_ACADEMICA_PROF', '' 'COD_AREA_PROFISSIONAL_PROF', '' 'NOME_AREA_PROFISSIONAL_PROF', 
    '' 'COD_VINCULO_PROF', '' 'NOME_VINCULO_PROF', '' 'DATA_INICIO_VINCULO_PROF', 
    '' 'COD_STATUS_VINCULO_PROF', '' 'NOME_STATUS_VINCULO_PROF',DG.IdEnumGrupo 'GRUPO_DOCENCIA' , '' 'PK_Pessoal'
from { this.dbIdent}D_Professor DP 
	join {this.dbIdent}D_ProfessorGrupo DG on PK_Professor = FK_Professor";
        }
        

        /// <summary>
        /// Lists every personnel qualification with its academic-formation name. The inner join
        /// skips codes missing from ME_FormacaoAcademica.
        /// </summary>
        private string GetSQLDadosDocenteHabilitacoes()
        {
            return $@"
select FK_Pessoal, Habilitacao, FA.FormacaoAcademica  
from {this.dbPessoal}PessoalHabilitacoes PH 
    join {this.dbPessoal}ME_FormacaoAcademica FA on FA.PK_FormacaoAcademica = PH.Habilitacao 
order by FK_Pessoal";
        }
    }
}
