/*
 * Carries Empresa, Revenda, a DateTime, and both an int Usuario and a separate double IdUsuario.
 */
using System;

namespace Componentes
{
    public class TMobBuscaHorarioEntrega
    {
        public int Empresa;  
        public int Revenda;  
        public int Usuario;  
        public DateTime Data;
        public double IdUsuario;
    }
}
