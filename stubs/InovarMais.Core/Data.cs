// Stand-in for InovarMais.Core and SQL Server: the data extensions that selneLor calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace InovarMais.Core.Extensions.Data
{
    public static class Extensoes
    {
        public static List<int> ColumnAsList(this DataTable tabela)
        {
            return tabela.Rows.Cast<DataRow>().Select(linha => Convert.ToInt32(linha[0])).ToList();
        }

        public static object Try(this DataRow linha, string coluna)
        {
            return linha.Try<object>(coluna);
        }

        public static T Try<T>(this DataRow linha, string coluna, T valorPorOmissao = default)
        {
            if (!linha.Table.Columns.Contains(coluna) || linha.IsNull(coluna))
            {
                return valorPorOmissao;
            }
            if (linha[coluna] is T valor)
            {
                return valor;
            }
            try
            {
                return (T)Convert.ChangeType(linha[coluna], typeof(T), CultureInfo.InvariantCulture);
            }
            catch
            {
                return valorPorOmissao;
            }
        }
    }
}
