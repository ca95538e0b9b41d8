/*
 * Pairs a numeric ResultadoMatricula code with its display text.
 */
namespace selneLor
{
    public class Situacao
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
    }
}
