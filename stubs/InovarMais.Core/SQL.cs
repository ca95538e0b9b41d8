// Stand-in for InovarMais.Core and SQL Server. Each BdItem names one of five databases, a SQL script
// <Nome>.sql in the folder INOVARMAIS_DATA; Q loads them into SQLite, attaches them under their names
// and runs the project's T-SQL, turned into SQLite's.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using InovarMais.Core.Shared;
using Microsoft.Data.Sqlite;

namespace InovarMais.Core
{
    public static class SQL
    {
        public static readonly DbParameter[] EmptyParam = new DbParameter[0];

        private static readonly string[] Bases = { "Regular", "Profissional", "Ident", "Config", "Pessoal" };
        private static readonly Dictionary<string, string> Carregadas = new Dictionary<string, string>();

        static SQL()
        {
            AppDomain.CurrentDomain.ProcessExit += (origem, evento) => Carregadas.Values.ToList().ForEach(File.Delete);
        }

        public static DbParameter Parameter(string nome, object valor)
        {
            return new SqliteParameter("@" + nome, valor);
        }

        public static string GetBdName(BdItem bd)
        {
            switch (bd)
            {
                case BdItem.VocacionalInd: case BdItem.AlunosProf: case BdItem.BdProfissional: case BdItem.MIG1:
                    return "Profissional";
                case BdItem.AlunosCore: case BdItem.BdIdent: case BdItem.MIG9:
                    return "Ident";
                case BdItem.ProfissionalGeral: case BdItem.ProfConfig: case BdItem.MIG10:
                    return "Config";
                case BdItem.MIG3:
                    return "Pessoal";
                default:
                    return "Regular";
            }
        }

        public static bool CanConnectTo(BdItem bd)
        {
            return File.Exists(Script(GetBdName(bd)));
        }

        public static DataTable Q(BdItem bd, string sql, params DbParameter[] parametros)
        {
            if (!CanConnectTo(bd))
            {
                throw new InvalidOperationException("Sem ligação à base de dados " + GetBdName(bd));
            }
            using (var ligacao = new SqliteConnection("Data Source=:memory:;Pooling=False"))
            {
                ligacao.Open();
                ligacao.CreateFunction("year", (string data) => data == null ? (int?)null : DateTime.Parse(data, CultureInfo.InvariantCulture).Year);
                ligacao.CreateFunction("isnumeric", (object valor) => decimal.TryParse(Convert.ToString(valor, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? 1 : 0);
                foreach (var nome in Bases.Where(n => File.Exists(Script(n))).OrderBy(n => n != GetBdName(bd)))
                {
                    Executa(ligacao, $"attach database '{Carrega(Script(nome))}' as {nome}");
                }
                using (var comando = ligacao.CreateCommand())
                {
                    comando.CommandText = QualificaOn(ligacao, ParaSQLite(sql));
                    comando.Parameters.AddRange(parametros);
                    using (var leitor = comando.ExecuteReader())
                    {
                        return Tabela(leitor);
                    }
                }
            }
        }

        private static string Script(string nome)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("INOVARMAIS_DATA") ?? "", nome + ".sql");
        }

        // Cada script é carregado uma vez num ficheiro temporário, fora da pasta dos dados.
        private static string Carrega(string script)
        {
            var chave = Path.GetFullPath(script) + "|" + File.GetLastWriteTimeUtc(script).Ticks;
            lock (Carregadas)
            {
                if (!Carregadas.TryGetValue(chave, out var ficheiro))
                {
                    ficheiro = Path.GetTempFileName();
                    using (var ligacao = new SqliteConnection("Data Source=" + ficheiro + ";Pooling=False"))
                    {
                        ligacao.Open();
                        Executa(ligacao, File.ReadAllText(script));
                    }
                    Carregadas[chave] = ficheiro;
                }
                return ficheiro;
            }
        }

        private static void Executa(SqliteConnection ligacao, string sql)
        {
            using (var comando = ligacao.CreateCommand())
            {
                comando.CommandText = sql;
                comando.ExecuteNonQuery();
            }
        }

        private static string ParaSQLite(string sql)
        {
            sql = Regex.Replace(sql, @"\.dbo\.", ".", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\s+collate\s+database_default", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"varchar\s*\(\s*max\s*\)", "varchar", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bisnull\s*\(", "ifnull(", RegexOptions.IgnoreCase);
            // SQL Server's convert(datetime, x, 102) parses a yyyy.mm.dd string into a datetime;
            // here the expression is passed through unchanged, so the value stays as SQLite stores
            // it.
            sql = Regex.Replace(sql, @"\bconvert\s*\(\s*datetime\s*,\s*(.+?)\s*,\s*102\s*\)", "$1", RegexOptions.IgnoreCase);
            // SQL Server accepts top N in any select; here it is rewritten only inside parentheses
            // with no nested parentheses before the closing one, and any other top reaches SQLite
            // as is.
            sql = Regex.Replace(sql, @"\bselect\s+top\s+(\d+)\s+([^()]*)\)", "select $2 limit $1)", RegexOptions.IgnoreCase);
            // Junções encaixadas (A join B join C on b-c on a-b): o segundo "on" passa a "and".
            sql = Regex.Replace(sql, @"(\bon\s+[\w.]+\s*=\s*[\w.]+\s+)on\b", "$1and", RegexOptions.IgnoreCase);
            // Only a + beside a string literal becomes ||; SQL Server also joins two string
            // columns with +, which SQLite treats as numeric addition.
            return Regex.Replace(sql, @"(\+\s*)?('(?:[^']|'')*')(\s*\+)?",
                m => (m.Groups[1].Success ? "|| " : "") + m.Groups[2].Value + (m.Groups[3].Success ? " ||" : ""));
        }

        // No SQL Server, uma coluna sem tabela num "on" procura-se só nas tabelas juntas até aí; no SQLite, em todas.
        private static string QualificaOn(SqliteConnection ligacao, string sql)
        {
            var semTexto = Regex.Replace(sql, "'(?:[^']|'')*'", m => new string(' ', m.Length));
            Func<int, int> nivel = p => semTexto.Take(p).Count(c => c == '(') - semTexto.Take(p).Count(c => c == ')');
            var tabelas = Regex.Matches(semTexto, @"\b(from|join)\s+(?:(\w+)\.)?\[?(\w+)\]?(?:\s+(?:as\s+)?(?!(?:on|join|inner|left|right|where|group|union|limit)\b)(\w+))?", RegexOptions.IgnoreCase).Cast<Match>().ToList();
            var colunas = tabelas.ToDictionary(t => t, t => Colunas(ligacao, t));
            return Regex.Replace(sql, @"\bon\s[^()]*?(?=\b(?:inner|left|right|join|where|group|union)\b|\)|$)", on =>
            {
                var ambito = tabelas.Where(t => t.Index < on.Index && nivel(t.Index) == nivel(on.Index)).ToList();
                ambito = ambito.Skip(ambito.FindLastIndex(t => t.Groups[1].Value.ToLower() == "from")).ToList();
                return Regex.Replace(on.Value, @"(?<![.\w@])[a-z_]\w*(?![.\w(])", coluna =>
                {
                    var donas = ambito.Where(t => colunas[t].Contains(coluna.Value, StringComparer.OrdinalIgnoreCase)).ToList();
                    return donas.Count == 1 ? (donas[0].Groups[4].Success ? donas[0].Groups[4] : donas[0].Groups[3]).Value + "." + coluna.Value : coluna.Value;
                }, RegexOptions.IgnoreCase);
            }, RegexOptions.IgnoreCase);
        }

        private static List<string> Colunas(SqliteConnection ligacao, Match tabela)
        {
            using (var comando = ligacao.CreateCommand())
            {
                comando.CommandText = $"select name from pragma_table_info('{tabela.Groups[3].Value}'" + (tabela.Groups[2].Success ? $", '{tabela.Groups[2].Value}')" : ")");
                using (var leitor = comando.ExecuteReader())
                {
                    return Tabela(leitor).Rows.Cast<DataRow>().Select(linha => (string)linha[0]).ToList();
                }
            }
        }

        // Os inteiros vêm como Int32, como o int do SQL Server.
        private static DataTable Tabela(SqliteDataReader leitor)
        {
            var linhas = new List<object[]>();
            while (leitor.Read())
            {
                var valores = new object[leitor.FieldCount];
                leitor.GetValues(valores);
                // Every SQLite integer is narrowed to Int32, even where a SQL Server bigint column
                // would give Int64.
                linhas.Add(valores.Select(v => v is long l ? (int)l : v).ToArray());
            }
            var tabela = new DataTable();
            for (int i = 0; i < leitor.FieldCount; i++)
            {
                // The column type comes from the values read, so a column with no rows, only nulls
                // or mixed types is typed object, whereas SQL Server reports the declared type.
                var tipos = linhas.Select(l => l[i]).Where(v => v != DBNull.Value).Select(v => v.GetType()).Distinct().ToList();
                tabela.Columns.Add(leitor.GetName(i), tipos.Count == 1 ? tipos[0] : typeof(object));
            }
            foreach (var linha in linhas)
            {
                tabela.Rows.Add(linha);
            }
            return tabela;
        }
    }
}
