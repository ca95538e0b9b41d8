/*
 * Lists the result values that Utils reads from text, by member name or by Description, and turns
 * into Situacao codes for the ciclo, 12º ano and remaining mappings.
 */
using System.ComponentModel;


namespace selneLor
{
    public enum ResultadoMatricula
    {
        #region Progressao 7 ao 12

        [Description("Transita")]
        Transita = 1,
        [Description("Não Transita")]
        NaoTransita = 2,

        #endregion

        #region ciclo

        [Description("Aprovado")]
        Aprovado = 3,

        [Description("Não Aprovado")]
        NaoAprovado = 4,

        [Description("N/A")]
        NA = 5,

        /// <summary>
        /// AE, Pendente and SitPendente all have the value 6, so they compare equal and a stored
        /// code of 6 does not say which of them was read.
        /// </summary>
        [Description("Admitido A Estágio")]
        AE = 6,

        [Description("Pendente")]
        Pendente = 6,

        [Description("Em Proc. Avaliação")]
        EPA = 7,

        [Description("Certificado Escolar")]
        CE = 8,

        #endregion

        #region 12ano

        [Description("Concluiu")]
        Concluiu = 9,
        [Description("Não Concluiu")]
        NaoConcluiu = 10,
        #endregion
        [Description("Admitido A Exame")]
        AdmitidoExame = 11,

        #region 12º Ano - Disciplinas com exame nacional
        /// <summary>
        /// Naoconcluiu shares the value 10 with NaoConcluiu, so reading either name gives the same
        /// result.
        /// </summary>
        [Description("Não concluiu")]
        Naoconcluiu = 10,
        #endregion


        #region 12º Ano - Disciplinas sem exame nacional

        [Description("Situação Pendente")]
        SitPendente = 6,
        [Description("Não Admitido A Estágio")]
        NAE = 12,

        #endregion
    }
}
