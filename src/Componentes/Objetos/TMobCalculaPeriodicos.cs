/*
 * Chassis and mileage input; DataPrimeiraVenda is nullable, so an unknown first sale date can stay
 * null.
 */
using System;

namespace Componentes
{
    public class TMobCalculaPeriodicos
    {
        public string   Chassi;
        public int      KmAtual;
        public DateTime? DataPrimeiraVenda;
        public int      KmAtualizacao;
        public string   Status;
        public double IdUsuario;
    }
}
