// Stand-in for InovarMais.Core and SQL Server: the databases that selneLor names.
namespace InovarMais.Core.Shared
{
    public enum BdItem
    {
        Regular,
        AlunosRegular,
        RegularGeral,
        BdAluno,
        MIG2,
        VocacionalInd,
        AlunosProf,
        BdProfissional,
        MIG1,
        AlunosCore,
        BdIdent,
        MIG9,
        ProfissionalGeral,
        ProfConfig,
        MIG10,
        MIG3
    }
}
