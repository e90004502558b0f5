/*
 * Settings for a prompt: a title and message, value-type flags, a date, length limits, a mask,
 * flags for null and thousands separator, and the starting text.
 */
using System;

namespace Componentes
{
    public class TMobInputBox
    {
        public string Titulo;	
        public string Mensagem;	

        /// <summary>
        /// The type flags are independent bools, so nothing here stops several of them from being
        /// true at once.
        /// </summary>
        public bool TipoString;             
        public bool TipoNumerico;           
        public bool TipoData;               
        public bool TipoSenha;              
        public bool BloquearDataFutura;     

        public DateTime DataEdicao;
        public int Length;
        public int MaxLength;        		 
        public string Mascara;      		

        public bool PermiteNulo;		    
        public bool ComSeparadorMilhar;     

        public string TextoOriginal;	
    }
}
