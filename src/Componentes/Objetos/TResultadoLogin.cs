/*
 * Everything a login returns in one object: whether it was authorized, session and user identity,
 * database and service URLs, company and DMS defaults, feature flags, and several settings sent as
 * strings. LoginAutorizado, VersaoOk and VersaoNova report the outcome, and MensagemErro carries
 * the error text.
 */
namespace Componentes
{
    public class TResultadoLogin
    {
        public     string      Assinatura;         
        public     string      BancoDados;         
        public     string      ConfiguracoesUsuario;
        public     string      DataHoraServidor;   
        public     string      DominioGrupo;       
        public     string      EmailEnderecoUsuario;
        public     string      EmailUsuarioLogin;  
        public     string      EmailUsuarioSenha;  
        /// <summary>
        /// The branch list and the two function lists, one for the group and one for the user, are
        /// arrays that stay null if never assigned.
        /// </summary>
        public     TFilial[]      Filiais;            
        public     TFuncao[]      FuncoesGrupo;       
        public     TFuncao[]      FuncoesUsuario;     
        public     string      FusoHorario;        
        /// <summary>
        /// Client and user ids are double while company ids are int, as in the request objects.
        /// </summary>
        public     double         IdClienteUsuario;   
        public     double         IdClienteDMS;   
        public     string      UrlServicos;        
        public     string      UrlServicosDMS;        
        public     int	       EmpresaPadraoDMS;	
        public     int	       RevendaPadraoDMS;	
        public     int	       IdEmpresaGrupo;     
        public     int         IdEmpresaPadrao;    
        public     int         IdEmpresaPreferencia;
        public     double         IdUsuario;          
        public     bool        LogAtivo;           
        public     bool        LoginAutorizado;    
        public     string      MensagemErro;        
        public     string      NomeUsuario;         
        public     string      SessionId;          
        public     bool        VersaoOk;           
        public     bool        VersaoNova;           
        public    TTipoVersao       TipoVersao;  
        public bool IntegracaoExterna;
        public int IdGrupo;
        public  string  Marca;
        public  bool   AtualizaCadastroDMS;
        public bool   MostraHistoricoGarantia;
        public string CategoriasOsExibir;          
        public string S3BucketName;          
        public string S3ExternalFolder;          
        public string S3User;          
        public string S3Password;          
        /// <summary>
        /// KmDesconsiderar and CategoriasOsExibir are plain strings, so any structure inside them
        /// is left to the reader to parse.
        /// </summary>
        public string KmDesconsiderar;
        public int IdDepartamento;
        public int CodigoDMS;
        /// <summary>
        /// Installment count and minimum installment value for the workshop.
        /// </summary>
        public int QtdParcelasOficina;
        public double ValorParcelaMinima;

        public string URLRadio;        
    }
}
