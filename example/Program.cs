/*
 * Exports one school year to CSV files: it generates every dataset for the year given in args[0],
 * then writes each one into the folder args[1] under a name from a fixed list plus a date stamp,
 * and prints each file's line count.
 */
using System;
using System.IO;

namespace selneLor.Exemplo
{
    // Faz a parte do programa da escola: exporta o ano letivo args[0] para a pasta args[1].
    public class Program
    {
        /// <summary>
        /// These names are paired with the generated files by index i, so their order has to match
        /// the returned list.
        /// </summary>
        private static readonly string[] Nomes = { "Matriculas", "Alunos", "EncarregadosEducacao", "Professores", "Assiduidade",
            "Avaliacoes", "AssiduidadeRelativa", "AvaliacoesPorModuloProfissional", "OfertasProfissional", "ProfessoresDisciplinas" };

        public static void Main(string[] args)
        {
            int ano = int.Parse(args[0]);
            string pasta = args[1];
            // The folder must exist before writing; if it already exists, this leaves it as it is.
            Directory.CreateDirectory(pasta);

            Config.AddHeadersToCSV = true;
            var ficheiros = GenerateFile.GenerateAllInfo(ano);
            var data = Utils.DaDataParaFicheiro();
            for (int i = 0; i < ficheiros.Count; i++)
            {
                var caminho = Path.Combine(pasta, Nomes[i] + "_" + data + ".csv");
                File.WriteAllBytes(caminho, ficheiros[i].ToArray());
                // Reads the written file back in order to count its lines.
                Console.WriteLine(caminho + ": " + File.ReadAllLines(caminho).Length + " linhas");
            }
        }
    }
}
