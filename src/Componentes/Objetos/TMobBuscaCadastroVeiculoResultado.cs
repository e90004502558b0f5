/*
 * Flat result record for one vehicle lookup: an error flag and message, a nested TRetornoDados,
 * then the vehicle fields. There is no logic here. Every field is public and reads as zero, false
 * or null until a caller fills it.
 */
using System;

namespace Componentes
{
    public class TMobBuscaCadastroVeiculoResultado
    {
        public bool                 Erro;
        public string               MensagemErro;
        /// <summary>
        /// Created together with the object, so RetornoDados can be read without a null check
        /// unless someone later assigns null to it.
        /// </summary>
        public TRetornoDados        RetornoDados = new TRetornoDados();
        public int	                Empresa;					
        public String               Veiculo;					
        public String               CodigoModelo;				
        public String	            DescricaoModelo;		
        public String               Chassi;
        /// <summary>
        /// Years, mileage and stock days are plain ints with no range check, so an unset value
        /// reads as 0.
        /// </summary>
        public int	                AnoFabricacao;			
        public int	                AnoModelo;				
        public String               DesCor;
        public String               Placa;
        public String               Renavam;
        public String               SituacaoVeiculo;
        public String               NomeDepartamento;
        public String               DesCombustivel;
        public double		        PrecoVenda;				
        public double               CustoContabil;				
        public String               DesLocalizacao;
        public String               NovoUsado;
        public String               Opcionais;
        public bool                 TemProposta;
        public bool                 Reservado;
        public String               NomeClienteReserva;
        public String               NomeVendedorReserva;
        public int                  Quilometragem;
        public int                  DiasEstoque;
        /// <summary>
        /// Six numbered photo slots plus a chassis photo, each a string that stays null when not
        /// filled.
        /// </summary>
        public String               sFoto1;
        public String               sFoto2;
        public String               sFoto3;
        public String               sFoto4;
        public String               sFoto5;
        public String               sFoto6;
        public String               sFotoChassi;
        public bool                 DespachanteRestricao;
        public string               DespachanteComentario;
        /// <summary>
        /// Dates are kept as strings, so their format is whatever the producer writes; nothing here
        /// parses them.
        /// </summary>
        public String               DataEntrada;
        public String               DataVenda;
    }
}
