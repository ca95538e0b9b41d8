/*
 * Lists absence kinds numbered 1 to 6, each with a Portuguese Description that Utils.GetCodigoEnum
 * and GetEnumDescription can map from and to.
 */
using System.ComponentModel;

namespace selneLor
{
    public enum TipoFaltas
    {
        [Description("Injustificada")]
        FI = 1,
        [Description("Material")]
        MT = 2,
        [Description("Disciplinar")]
        FD = 3,
        [Description("Justificada")]
        FJ = 4,
        [Description("Pontualidade")]
        FP = 5,
        [Description("Trabalho para casa")]
        TPC = 6
    }
}
