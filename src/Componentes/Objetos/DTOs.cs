/*
 * Declares plain data carriers in the Componentes namespace: every member is a public field, and
 * no class has methods, properties or constructors, so values are set and read directly by
 * whatever code uses them. The classes compose one another: arrays of other Componentes types hold
 * lists, and some reference fields are created with new at declaration, so they are non-null on a
 * fresh instance while arrays and strings start as null. Many request classes repeat SessionId,
 * IdUsuario and GravarLog, and many result classes repeat Erro, MensagemErro and SessaoValida, so
 * a caller can treat those fields alike across types. Many identifiers are double, while IdEmpresa
 * and IdEmpresaGrupo are declared int throughout.
 */
using System;

namespace Componentes
{
    /// <summary>
    /// TAtualizaCheckin carries arrays of this class. The start and end coordinates on each axis
    /// are independent doubles, and no ordering or range is enforced, so XInicial may exceed XFinal
    /// unless the producer prevents it.
    /// </summary>
    public class TSketch
    {
        public string Codigo;
        public double XInicial;
        public double XFinal;
        public double YInicial;
        public double YFinal;
        /// <summary>
        /// A double holds every whole number exactly up to 2^53 (9007199254740992), so an id such
        /// as 123456 round-trips unchanged, but larger ids could lose precision; the same holds for
        /// every double id in this file.
        /// </summary>
        public double IdPacote;
    }

    /// <summary>
    /// A generic result envelope. TBuscaAgendaEntregaResultado and TChatMensagemResultado each
    /// create one with new. On a fresh instance Erro and SessaoValida both read false until a
    /// producer sets them.
    /// </summary>
    public class TRetornoDados
    {
        public bool Erro;
        public Componentes.TGrupoCampos[] GrupoCampos;
        /// <summary>
        /// This class does not tie RecordCount to the length of ListaDados, so the two can
        /// disagree.
        /// </summary>
        public string[] ListaDados;
        public string MensagemErro;
        public int RecordCount;
        public bool SessaoValida;
        /// <summary>
        /// IdUsuario is a string here, unlike the double IdUsuario in the request classes, so
        /// moving the value between them needs a conversion.
        /// </summary>
        public string IdUsuario;
    }

    /// <summary>
    /// Holds a description with an identifier in two forms, int Id and double IdDouble. Neither is
    /// derived from the other, so a producer fills whichever one its consumer reads. It is the
    /// element type of TBuscaCategoriaClienteResultado.Categorias.
    /// </summary>
    public class TGenericoCodigoDescricao
    {
        public int Id;
        public double IdDouble;
        public string Descricao;
    }

    /// <summary>
    /// Carries commands in two shapes, raw strings in ExecutaComandos and TComandoSQL objects in
    /// ListaComandos, plus filter arrays. All four arrays start null, so any code iterating them
    /// has to check for null first. TChatMensagem embeds one created with new.
    /// </summary>
    public class TBuscaDados
    {
        public string[] ExecutaComandos;
        public bool GravarLog;
        public double IdUsuario;
        public Componentes.TComandoSQL[] ListaComandos;
        public bool RetornaQuantidade;
        public string SessionId;
        public string[] FiltroColunasRepetidas;
        /// <summary>
        /// FiltroParametros shares its element type, TParametroSQL, with TItens2.Objetos.
        /// </summary>
        public Componentes.TParametroSQL[] FiltroParametros;
    }

    /// <summary>
    /// Two arrays of the same element type, CategoriasCheck and CategoriasReposicao, are kept
    /// separately. TBuscaDadosCheckinResultado creates one with new, so its Modelo exists even when
    /// both arrays are still null.
    /// </summary>
    public class TModeloCheckin
    {
        public int IdModelo;
        public string Descricao;
        public Componentes.TModeloCheckinCategoria[] CategoriasCheck;
        public Componentes.TModeloCheckinCategoria[] CategoriasReposicao;
    }

    /// <summary>
    /// Delivered as the Sketchs array of TBuscaDadosCheckinResultado. The part id is int while the
    /// file id is double.
    /// </summary>
    public class TModeloCheckinSketch
    {
        public int IdParte;
        public double IdArquivoPacote;
    }

    /// <summary>
    /// Element type of TBuscaMensagemResultado.PushMensagens. The timestamp appears twice, as
    /// DataHoraMensagem and DataHoraMensagemStr, and nothing here keeps them in step. An unset
    /// DataHoraMensagem holds DateTime.MinValue, not null.
    /// </summary>
    public class TPushChatMensagem
    {
        public double IdChat;
        public double IdMensagem;
        public string Mensagem;
        public string Assunto;
        public double IdUsuario;
        public bool ComandoTermino;
        public string NomeUsuario;
        public System.DateTime DataHoraMensagem;
        public string DataHoraMensagemStr;
        public int IdDepartamento;
        public string UrlImagem;
        /// <summary>
        /// TipoMensagem is a plain int, like TChatMensagem.Tipo; no enum limits either, so any
        /// integer is accepted.
        /// </summary>
        public int TipoMensagem;
        public double IdArquivo;
        public double IdArquivoVendedor;
    }

    /// <summary>
    /// Element type of TBuscaNotificacaoResultado.Notificacoes. The origin is held as an int in
    /// OrigemNotificacaoInt, while TEnviaPush.Origem uses the TOrigemNotificacao type, so moving a
    /// value between them needs a mapping.
    /// </summary>
    public class TPushNotificacao
    {
        public double Id;
        public string Titulo;
        public string Mensagem;
        public int KM;
        public string Chassi;
        public int OrigemNotificacaoInt;
        public int IdEmpresa;
        public System.DateTime DataHoraEnvio;
        public string UrlImagem;
        /// <summary>
        /// Id2 is a second double id next to Id. Both default to 0.
        /// </summary>
        public double Id2;
        public bool IgnorarAlerta;
    }

    /// <summary>
    /// One entry of TBuscaPacoteResultado.Arquivos: a double id with a free-text Tipo.
    /// </summary>
    public class TBuscaPacoteResultadoItem
    {
        public double Id;
        public string Tipo;
    }

    /// <summary>
    /// Element type of TBuscaPromocaoResultado.Itens. Id and IdPromocaoPai are strings, unlike most
    /// ids here, so they compare as text unless parsed. Url and LocalUrl are separate strings with
    /// no link kept between them.
    /// </summary>
    public class TBuscaPromocaoResItem
    {
        public string Id;
        public int Altura;
        public int Largura;
        /// <summary>
        /// TipoRecurso and TipoInteratividade are plain ints with no enum restricting their values.
        /// </summary>
        public int TipoRecurso;
        public string Url;
        public string Descricao;
        public int TipoInteratividade;
        /// <summary>
        /// IdCategoria is int here but a string in TBuscaPromocao, so matching a filter against a
        /// result needs a conversion.
        /// </summary>
        public int IdCategoria;
        public string IdPromocaoPai;
        public int IdDepartamento;
        public string LocalUrl;
    }

    /// <summary>
    /// Every field is a string, including CEP, IBGE and UF, so leading zeros survive: "01234" keeps
    /// its zero, which an int would drop to 1234. TBuscaCEP reuses four of these field names for
    /// the query side.
    /// </summary>
    public class TCEP
    {
        public string Bairro;
        public string CEP;
        public string Cidade;
        public string Codigo;
        public string Complemento;
        public string IBGE;
        public string Logradouro;
        public string Tipo;
        public string UF;
    }

    /// <summary>
    /// TConfigGrid holds arrays of this class in both Colunas and ColunasSort. The color, date
    /// format and Condicao fields are strings that this class does not validate.
    /// </summary>
    public class TColunaGrid
    {
        public string FieldName;
        public double Largura;
        public string Caption;
        public string CaptionColor;
        public string TextColor;
        public string FormatoData;
        public bool TextBold;
        public string Condicao;
        public Componentes.TTipoFormatoDado Formato;
    }

    /// <summary>
    /// Element type of TConfigMobile.Filiais. EmpresaPadrao is a per-entry flag, and nothing stops
    /// several entries, or none, from having it set. Code that picks a default has to handle either
    /// case.
    /// </summary>
    public class TFilial
    {
        public bool Comissionado;
        public bool EmpresaPadrao;
        public int IdCaixaPadrao;
        public int IdEmpresa;
        public string Nome;
        public bool ControlaContatos;
        public int IdEmpresaGrupo;
    }

    /// <summary>
    /// TConfigMobile keeps two arrays of these, FuncoesUsuario and FuncoesGrupo. Nothing here
    /// merges them or removes duplicate Funcao values.
    /// </summary>
    public class TFuncao
    {
        public int Funcao;
        public bool Menu;
    }

    /// <summary>
    /// Element type of TConfiguracoesUsuario.AgendaListaUsuarios. Lista is one string, so any
    /// structure inside it is a matter between its producer and its reader.
    /// </summary>
    public class TListaUsuarioAgenda
    {
        public int IdEmpresa;
        public string Lista;
    }

    /// <summary>
    /// Element type of TIncluiCampanha.ListaDestinatarios. The class requires neither Celular nor
    /// EnderecoEmail to be set.
    /// </summary>
    public class TDestinatario
    {
        public string Celular;
        public string EnderecoEmail;
        public double IdCliente;
        public string Nome;
    }

    /// <summary>
    /// One entry of TEncaminhaLeads.ListaLeads. This class does not filter out duplicate pairs in
    /// that array.
    /// </summary>
    public class TEncaminhaLeadsItem
    {
        public double IdAtendimento;
        public double IdUsuario;
    }

    /// <summary>
    /// TExtraFotoUpload.ListaEmpresas is an array of these int pairs, while ListaEmpresas in
    /// TBuscaAgendaEntrega, TBuscaEstoqueDMS and TConfigMobile is a single string.
    /// </summary>
    public class TExtraFotoUploadRevenda
    {
        public int Empresa;
        public int Revenda;
    }

    /// <summary>
    /// Element type of TGraficoConjunto.Itens. JSON is stored as an opaque string, and this class
    /// never parses it.
    /// </summary>
    public class TGraficoItem
    {
        public string Categoria;
        public string Texto1;
        public string Texto2;
        public string Texto3;
        public string TextoVeiculo;
        public string UrlImagem;
        public double IdCliente;
        public double IdClienteDMS;
        public bool Loading;
        public string JSON;
    }

    /// <summary>
    /// Created with new as TIncluiAgendamentoDMS.Operacao. No check makes DataHoraFim follow
    /// DataHoraIni, and left unset both equal DateTime.MinValue. Cliente is a double while the
    /// other codes are int.
    /// </summary>
    public class TMobIncluiAgendamento
    {
        public int Empresa;
        public int Revenda;
        public int Vendedor;
        public int Departamento;
        public System.DateTime DataHoraIni;
        public System.DateTime DataHoraFim;
        public string Solicitacao;
        public double Cliente;
        public string Placa;
        public string Chassi;
        public string NomeCliente;
        public double IdUsuario;
    }

    /// <summary>
    /// A result with its own Erro, MensagemErro and SessaoValida. It is also embedded as
    /// TMobAtualizaAgendaOficinaResultado.Dados, so that outer result carries two sets of error
    /// fields, and a reader may need to check both.
    /// </summary>
    public class TMobBuscaDadosAgendaOficinaResultado
    {
        public bool Erro;
        public bool SessaoValida;
        public string MensagemErro;
        public Componentes.TCliente[] Clientes;
        public int IdEmpresa;
        public int IdEmpresaGrupo;
        public double IdChatAndamento;
        public string ChatAssunto;
        public string ChatNomeCliente;
        public string AppLink;
        public string NomeApp;
        public double IdCheckin;
        /// <summary>
        /// The checkin dates and status are strings, so their format is whatever the producer
        /// writes. IdCheckin stays 0 until assigned.
        /// </summary>
        public string CheckinDataAbertura;
        public string CheckinDataConclusao;
        public string CheckinStatus;
        public string CheckinResponsavel;
        public Componentes.TSolicitacao[] Solicitacoes;
        /// <summary>
        /// Created with new, so Dados is never null on a fresh instance. The Clientes and
        /// Solicitacoes arrays start null.
        /// </summary>
        public Componentes.TDadosAgendamento Dados = new Componentes.TDadosAgendamento();
    }

    /// <summary>
    /// Element type of TMobBuscaAgendamentosResultado.Consultores. DadosHorario is created with
    /// new, but the Horarios array stays null until assigned. The two are separate fields, and
    /// nothing links them.
    /// </summary>
    public class TMobItemConsultor
    {
        public int Empresa;
        public int Revenda;
        public int Vendedor;
        public string Nome;
        public Componentes.TMobBlocoHorario[] Horarios;
        public int Departamento;
        public string Foto;
        public Componentes.TMobHorarioAtendimento DadosHorario = new Componentes.TMobHorarioAtendimento();
    }

    /// <summary>
    /// Several fields come in pairs, a value next to a companion name or description:
    /// Modelo/DesModelo, Cor/DesCor, Combustivel/DesCombustivel, Marca/NomeMarca, TipoPintura,
    /// TipoVeiculo and DetalhamentoEngenharia with their Descricao twins. Nothing here keeps a pair
    /// consistent.
    /// </summary>
    public class TMobBuscaDadosChassiResultadoItem
    {
        public double IdFicha;
        public string Chassi;
        public int Empresa;
        public string Placa;
        public string Modelo;
        public string DesModelo;
        /// <summary>
        /// The year and Km fields are int and default to 0. DataVenda, DataAtualizacaoKm and
        /// DataGarantiaUsado are strings, not DateTime.
        /// </summary>
        public int AnoFabricacao;
        public int AnoModelo;
        public string DataVenda;
        public string Marca;
        public string NomeMarca;
        public int KmMedia;
        public int KmAtual;
        public string DataAtualizacaoKm;
        /// <summary>
        /// Cliente is int here while client ids elsewhere are double. A double id above
        /// int.MaxValue (2147483647) would not fit this field.
        /// </summary>
        public int Cliente;
        public string NomeProprietario;
        public string Cor;
        public string DesCor;
        public string TipoPintura;
        public string TipoPinturaDescricao;
        public string Combustivel;
        public string DesCombustivel;
        public string Renavam;
        public string TipoVeiculo;
        public string TipoVeiculoDescricao;
        public string DataGarantiaUsado;
        public string DetalhamentoEngenharia;
        public string DetalhamentoEngenhariaDescricao;
        public string NomeVendedor;
        public Componentes.TMobBuscaDadosChassiResultadoItemFoto[] Fotos;
        public Componentes.TCliente[] Clientes;
    }

    /// <summary>
    /// Repeats the IdDouble/Descricao pair of TGenericoCodigoDescricao and adds DataVenda,
    /// NomeVendedor and IdUsuario. DataVenda is a string.
    /// </summary>
    public class TMobDadosVeiculoCliente
    {
        public double IdDouble;
        public string Descricao;
        public string DataVenda;
        public string NomeVendedor;
        public double IdUsuario;
    }

    /// <summary>
    /// Start and end times are the strings DataHoraIni and DataHoraFin, so the type checks neither
    /// their format nor their order. IdUsuarioAgenda is int while IdUsuario is double.
    /// </summary>
    public class TAgendamentoAutorizado
    {
        public string DataHoraFin;
        public string DataHoraIni;
        public bool GravarLog;
        public double IdAtendimento;
        public int IdEmpresa;
        public double IdUsuario;
        public int IdUsuarioAgenda;
        public string SessionId;
    }

    /// <summary>
    /// SenhaAtual, NovaSenha and NovoLogin are plain strings, and the class applies no length or
    /// format rule to them.
    /// </summary>
    public class TAlteraSenha
    {
        public bool GravarLog;
        public double IdUsuario;
        public string NovaSenha;
        public string SenhaAtual;
        public string SessionId;
        public string NovoLogin;
    }

    /// <summary>
    /// Field names here are lowercase, unlike the rest of the file. bounce, complaint, delivery and
    /// mail are each created with new, so all four are non-null whatever notificationType says. A
    /// reader cannot tell from null checks which object carries data and has to branch on
    /// notificationType.
    /// </summary>
    public class TAmazonNotification
    {
        public string notificationType;
        public Componentes.TAmazonBounce bounce = new Componentes.TAmazonBounce();
        public Componentes.TAmazonComplaint complaint = new Componentes.TAmazonComplaint();
        public Componentes.TAmazonDelivery delivery = new Componentes.TAmazonDelivery();
        public Componentes.TAmazonMailObject mail = new Componentes.TAmazonMailObject();
    }

    /// <summary>
    /// Every field, Timestamp and SignatureVersion included, is a string, so filling an instance
    /// parses or validates nothing.
    /// </summary>
    public class TAmazonSNSSubscribe
    {
        public string Message;
        public string MessageId;
        public string Signature;
        public string SignatureVersion;
        public string SigningCertURL;
        public string SubscribeURL;
        public string Timestamp;
        public string Token;
        public string TopicArn;
        public string UnsubscribeURL;
    }

    /// <summary>
    /// One bool, Aprovar, covers both outcomes, so false cannot mean "not set". A new instance is
    /// false by default.
    /// </summary>
    public class TAprovaRejeitaSolicitacao
    {
        public bool GravarLog;
        public double IdUsuario;
        public string SessionId;
        public double IdSolicitacao;
        public bool Aprovar;
        public string Assunto;
        public string Mensagem;
    }

    /// <summary>
    /// The Status fields are strings, not an enum, so this type does not enforce allowed values.
    /// </summary>
    public class TAtualizaAgendaEntrega
    {
        public bool GravarLog;
        public double IdUsuario;
        public string SessionId;
        public int IdEmpresa;
        public double IdAgendamento;
        public string StatusEmplacamento;
        public string StatusAcessorios;
        public string StatusSoftware;
        public string StatusRevisaoEntrega;
        public string StatusAtencao;
        public string StatusLavagem;
        public string StatusSeguro;
        public bool AtualizaDMS;
        public string[] ListaComandosRemotos;
        /// <summary>
        /// Each Operacao flag sits beside its Observacao string. The string can be filled while its
        /// flag stays false, and the type does not prevent it.
        /// </summary>
        public bool OperacaoObservacaoAtencao;
        public string ObservacaoAtencao;
        public int IdMotivo;
        public bool OperacaoObservacaoLavagem;
        public string ObservacaoLavagem;
        /// <summary>
        /// AtualizacaoRemota and DadosMovimentacao are created with new, so both exist even when
        /// AtualizaDMS is false.
        /// </summary>
        public Componentes.TMobIncluiAgendaEntrega AtualizacaoRemota = new Componentes.TMobIncluiAgendaEntrega();
        public Componentes.TMovimentoEntrega DadosMovimentacao = new Componentes.TMovimentoEntrega();
    }

    /// <summary>
    /// ItemAtualizado is created with new, so it is non-null even when Erro is true. Check Erro
    /// before trusting its contents.
    /// </summary>
    public class TAtualizaAgendaEntregaResultado
    {
        public bool Erro;
        public string MensagemErro;
        public bool SessaoValida;
        public Componentes.TBuscaAgendaEntregaResultadoItem ItemAtualizado = new Componentes.TBuscaAgendaEntregaResultadoItem();
    }

    /// <summary>
    /// AtendimentoIniciado, OpClientePresente, OpNaoCompareceu and OperacaoInversa are independent
    /// flags, and nothing here makes them exclusive. MotivoNaoCompareceu defaults to 0, and
    /// ComandoSQL is a free string field.
    /// </summary>
    public class TAtualizaAgendamento
    {
        public bool AtendimentoIniciado;
        public string ComandoSQL;
        public bool GravarLog;
        public double IdAgendamento;
        public double IdAtendimento;
        public double IdUsuario;
        public int MotivoNaoCompareceu;
        public bool OpClientePresente;
        public bool OpNaoCompareceu;
        public bool OperacaoInversa;
        public string SessionId;
    }

    /// <summary>
    /// Wraps a TMobAtualizaAgendaOficina, created with new as Operacao, next to the usual session
    /// fields.
    /// </summary>
    public class TAtualizaAgendaOficinaDMS
    {
        public string SessionId;
        public bool GravarLog;
        public double IdUsuario;
        public int IdEmpresa;
        public Componentes.TMobAtualizaAgendaOficina Operacao = new Componentes.TMobAtualizaAgendaOficina();
    }

    /// <summary>
    /// CPF is a string, so punctuation and leading zeros are kept as given.
    /// </summary>
    public class TAtualizaCadastro
    {
        public string SessionId;
        public bool GravarLog;
        public double IdUsuario;
        public string CPF;
        public double IdCliente;
    }

    /// <summary>
    /// ItensCheck uses the same element type as TBuscaDadosCheckinResultado.ItensCheck, so values
    /// read there can be sent back here unchanged. Both arrays start null.
    /// </summary>
    public class TAtualizaCheckin
    {
        public string SessionId;
        public bool GravarLog;
        public double IdUsuario;
        public double IdCheckin;
        public Componentes.TModeloCheckinValor[] ItensCheck;
        public Componentes.TSketch[] ItensSketch;
    }

    public class TAtualizaEstoqueVeiculo
    {
        public bool GravarLog;
        public double IdUsuario;
        public string SessionId;
        public int IdEmpresaGrupo;
    }

    /// <summary>
    /// IdEmpresa is 0 until assigned, and this type cannot tell that apart from a real 0.
    /// </summary>
    public class TAtualizaLojaPreferencia
    {
        public string SessionId;
        public bool GravarLog;
        public double IdUsuario;
        public int IdEmpresa;
        public double IdCliente;
    }

    /// <summary>
    /// Nota is a string, so the type enforces no numeric range.
    /// </summary>
    public class TAvaliacaoAtendimento
    {
        public bool GravarLog;
        public double IdUsuario;
        public string SessionId;
        public string Nota;
        public string Observacao;
        public string Tipo;
        public double Id;
    }

    /// <summary>
    /// DataHora is a non-nullable DateTime, so an unset value is DateTime.MinValue. Horario is
    /// created with new.
    /// </summary>
    public class TBlocoInfo
    {
        public int Empresa;
        public int Revenda;
        public int IdEmpresa;
        public int Vendedor;
        public int Departamento;
        public string NomeRevenda;
        public string NomeCidade;
        public System.DateTime DataHora;
        public string NomeVendedor;
        public int TempoAtendimento;
        public Componentes.TMobHorarioAtendimento Horario = new Componentes.TMobHorarioAtendimento();
    }

    /// <summary>
    /// DataInicial and DataFinal are Nullable&lt;DateTime&gt;, so "no date" is null and stays
    /// distinct from a real date. Plain DateTime fields elsewhere fall back to DateTime.MinValue
    /// instead.
    /// </summary>
    public class TBuscaAgendaEntrega
    {
        public bool GravarLog;
        public double IdUsuario;
        public string SessionId;
        /// <summary>
        /// Each List* field is a single string, so any separator between entries is a convention
        /// kept outside this class.
        /// </summary>
        public string ListaEmpresas;
        public string ListaAgendamentos;
        public Nullable<System.DateTime> DataInicial;
        public Nullable<System.DateTime> DataFinal;
        public string NovoUsado;
        public string TipoVenda;
        public int IdEmpresa;
        public double IdAgendamento;
        public string ListaClientes;
        public int IdEmpresaGrupo;
        public string ColunaData;
        public string ListaDepartamentos;
        public string OrigemVenda;
        public string Chassi;
        public int IdGrupo;
        public string StatusFaturados;
    }

    /// <summary>
    /// Results come in two forms, the typed Itens array and an embedded TRetornoDados created with
    /// new, and the class keeps no relation between them.
    /// </summary>
    public class TBuscaAgendaEntregaResultado
    {
        public bool Erro;
        public string MensagemErro;
        public bool SessaoValida;
        public Componentes.TBuscaAgendaEntregaResultadoItem[] Itens;
        public Componentes.TRetornoDados RetornoDados = new Componentes.TRetornoDados();
    }

    /// <summary>
    /// CodigoUsuario is Nullable&lt;int&gt;, so null and 0 are distinct. CodigoClienteBanda is a
    /// plain int that reads 0 when unset.
    /// </summary>
    public class TBuscaAgendamento
    {
        public int CodigoClienteBanda;
        public Nullable<int> CodigoUsuario;
    }

    public class TBuscaCategoriaCliente
    {
        public int IdEmpresaGrupo;
    }

    /// <summary>
    /// Unlike most results here, it has no SessaoValida. Categorias is null until assigned.
    /// </summary>
    public class TBuscaCategoriaClienteResultado
    {
        public bool Erro;
        public string MensagemErro;
        public Componentes.TGenericoCodigoDescricao[] Categorias;
    }

    public class TBuscaCEP
    {
        public string CEP;
        public string Cidade;
        public string Logradouro;
        public string UF;
    }

    public class TBuscaDadosAgendaOficinaDMS
    {
        public bool GravarLog;
        public double IdUsuario;
        public string SessionId;
        public int IdGrupo;
        public int Empresa;
        public int Revenda;
        public int Contato;
    }

    /// <summary>
    /// Operacao and Tipo are free strings. Cliente is int while IdCheckin is double.
    /// </summary>
    public class TBuscaDadosCheckin
    {
        public bool GravarLog;
        public double IdUsuario;
        public string SessionId;
        public int IdEmpresaGrupo;
        public string Operacao;
        public int IdEmpresa;
        public int Contato;
        public double IdCheckin;
        public string Chassi;
        public int Cliente;
        public string NomeCliente;
        public string Tipo;
    }

    /// <summary>
    /// Modelo is created with new, but ItensCheck and Sketchs stay null until assigned.
    /// </summary>
    public class TBuscaDadosCheckinResultado
    {
        public bool Erro;
        public string MensagemErro;
        public bool SessaoValida;
        public double IdCheckin;
        public int IdEmpresa;
        public int Contato;
        public Componentes.TModeloCheckinValor[] ItensCheck;
        public Componentes.TModeloCheckinSketch[] Sketchs;
        public Componentes.TModeloCheckin Modelo = new Componentes.TModeloCheckin();
    }

    /// <summary>
    /// Unlike most requests, it has no SessionId or GravarLog.
    /// </summary>
    public class TBuscaEstoqueDMS
    {
        public string ListaEmpresas;
        public string ListaDepartamentos;
        public string NovoUsado;
        public double IdUsuario;
    }

    /// <summary>
    /// OpcaoEstoque and OpcaoModelo are independent flags, both false by default.
    /// </summary>
    public class TBuscaEstoqueModelo
    {
        public bool GravarLog;
        public double IdUsuario;
        public string SessionId;
        public string Marca;
        public int IdEmpresa;
        public int IdEmpresaGrupo;
        public int IdGrupo;
        public bool OpcaoEstoque;
        public bool OpcaoModelo;
    }

    public class TBuscaMensagem
    {
        public bool GravarLog;
        public double IdUsuario;
        public string SessionId;
        public double IdCliente;
    }

    /// <summary>
    /// PushMensagens starts null, so a reader has to handle null as well as a zero-length array.
    /// </summary>
    public class TBuscaMensagemResultado
    {
        public bool Erro;
        public string MensagemErro;
        public bool SessaoValida;
        public Componentes.TPushChatMensagem[] PushMensagens;
    }

    public class TBuscaNotificacao
    {
        public double IdCliente;
        public double IdUsuario;
    }

    /// <summary>
    /// It carries no SessaoValida, unlike most result classes.
    /// </summary>
    public class TBuscaNotificacaoResultado
    {
        public Componentes.TPushNotificacao[] Notificacoes;
        public bool Erro;
        public string MensagemErro;
    }

    public class TBuscaPacote
    {
        public string SessionId;
        public double IdUsuario;
        public bool GravarLog;
        public string Operacao;
        public double IdPacote;
        public string Observacao;
    }

    /// <summary>
    /// Editando is a separate flag that defaults to false. Arquivos is null until assigned.
    /// </summary>
    public class TBuscaPacoteResultado
    {
        public bool Erro;
        public bool SessaoValida;
        public string MensagemErro;
        public double IdPacote;
        public Componentes.TBuscaPacoteResultadoItem[] Arquivos;
        public string Observacao;
        public bool Editando;
    }

    public class TBuscaPromocao
    {
        public string SessionId;
        public double IdUsuario;
        public bool GravarLog;
        public int IdEmpresaGrupo;
        public string IdCategoria;
        public int IdEmpresa;
        public string ListaClientes;
    }

    /// <summary>
    /// S3ExternalFolder is a string, like the field of the same name in TConfigMobile.
    /// QuantidadeEntregas defaults to 0.
    /// </summary>
    public class TBuscaPromocaoResultado
    {
        public bool Erro;
        public string MensagemErro;
        public Componentes.TBuscaPromocaoResItem[] Itens;
        public string S3ExternalFolder;
        public int QuantidadeEntregas;
        public bool SessaoValida;
    }

    /// <summary>
    /// MotivoVendaPerdida is an int code that defaults to 0, as it does in TIncluiAgendamento.
    /// </summary>
    public class TCancelarAtendimento
    {
        public string DescricaoProvidencia;
        public bool GravarLog;
        public double IdAtendimento;
        public double IdUsuario;
        public int MotivoVendaPerdida;
        public bool PossuiAgendamento;
        public string SessionId;
    }

    /// <summary>
    /// BuscaDados is created with new, so a chat message always carries an empty TBuscaDados that
    /// can be filled. OrigemMobile, OrigemIphone, ComandoTermino and EncerraAtendimento are
    /// independent flags.
    /// </summary>
    public class TChatMensagem
    {
        public string SessionId;
        public double IdUsuario;
        public bool GravarLog;
        public double IdChat;
        public string Mensagem;
        public bool OrigemMobile;
        public bool ComandoTermino;
        public bool OrigemIphone;
        public int Tipo;
        public double IdArquivo;
        public bool EncerraAtendimento;
        public double IdChatLeitura;
        public double IdMensagemLida;
        public Componentes.TBuscaDados BuscaDados = new Componentes.TBuscaDados();
    }

    /// <summary>
    /// RetornoDados is created with new. IdResposta is a double that stays 0 until set.
    /// </summary>
    public class TChatMensagemResultado
    {
        public bool Erro;
        public string MensagemErro;
        public bool SessaoValida;
        public double IdResposta;
        public Componentes.TRetornoDados RetornoDados = new Componentes.TRetornoDados();
    }

    public class TChatNovo
    {
        public string SessionId;
        public double IdUsuario;
        public bool GravarLog;
        public double IdCliente;
        public double IdUsuarioTomador;
        public string Assunto;
        public double IdAtendimento;
        public int IdEmpresa;
        public int IdDepartamento;
    }

    /// <summary>
    /// DataInicio is a string, not a DateTime.
    /// </summary>
    public class TChatNovoResultado
    {
        public bool Erro;
        public string MensagemErro;
        public bool SessaoValida;
        public string DataInicio;
        public double IdChat;
        public string NomeUsuario;
    }

    public class TConfigApp
    {
        public Componentes.TBandeira Bandeira;
        public string DominioLogin;
        public int DominioIdEmpresaGrupo;
        public string NomeAplicativo;
        public string VersaoIOS;
        public string AppStoreId;
        public bool EstoqueSeminovos;
        public string TituloColor;
    }

    /// <summary>
    /// ColunaGroupBy is a single string, while ColunasSort reuses the full TColunaGrid shape.
    /// </summary>
    public class TConfigGrid
    {
        public Componentes.TColunaGrid[] Colunas;
        public string ColunaGroupBy;
        public Componentes.TColunaGrid[] ColunasSort;
    }

    /// <summary>
    /// Holds the settings and identity of a session in one object. IdEmpresaPadrao is stored apart
    /// from the EmpresaPadrao flags in Filiais, and nothing here keeps them consistent.
    /// </summary>
    public class TConfigMobile
    {
        public Componentes.TFilial[] Filiais;
        public string Login;
        public string Senha;
        public string DataHoraUltimoLoginStr;
        public double IdClienteUsuario;
        public double IdClienteDMS;
        public int IdGrupo;
        public int IdEmpresaGrupo;
        public int IdEmpresaPadrao;
        public int IdEmpresaPreferencia;
        public double IdUsuario;
        public bool LogAtivo;
        public string UrlServicos;
        public bool IntegracaoExterna;
        public string UrlServicosDMS;
        public int EmpresaPadraoDMS;
        public int RevendaPadraoDMS;
        public bool LoginAtivo;
        public string SessionId;
        public string NomeUsuario;
        public Componentes.TFuncao[] FuncoesUsuario;
        public Componentes.TFuncao[] FuncoesGrupo;
        public string DominioGrupo;
        public string EmailEnderecoUsuario;
        public string EmailUsuarioLogin;
        public string EmailUsuarioSenha;
        public string FusoHorario;
        public string S3BucketName;
        public string S3ExternalFolder;
        public string S3User;
        public string S3Password;
        public string BDCode;
        /// <summary>
        /// IdChatAtivo is a string while IdChat elsewhere is double.
        /// </summary>
        public string IdChatAtivo;
        public string Marca;
        public bool AtualizaCadastroDMS;
        public bool AtualizaUrlServicos;
        public bool MostraHistoricoGarantia;
        public string CategoriasOsExibir;
        public string KmDesconsiderar;
        public string VersaoApp;
        public string TokenId;
        public string ListaEmpresas;
        public int IdDepartamento;
        public int CodigoDMS;
        public int QtdParcelasOficina;
        /// <summary>
        /// ValorParcelaMinima is a binary double, so decimal amounts such as 0.1 are not stored
        /// exactly.
        /// </summary>
        public double ValorParcelaMinima;
        public string URLRadio;
    }

    /// <summary>
    /// TFechaSessao.ConfiguracoesUsuario is a string rather than this type, so passing these
    /// settings there needs a conversion to text.
    /// </summary>
    public class TConfiguracoesUsuario
    {
        public bool AgendaAlturaReduzida;
        public Componentes.TListaUsuarioAgenda[] AgendaListaUsuarios;
        public string[] ListaEspecialidades;
        public int QuantidadeConsultores;
        public bool ReproduzirSomMensagem;
    }

    /// <summary>
    /// IdNotificacao is a string while TPushNotificacao.Id is double.
    /// </summary>
    public class TConfirmaLeituraNotificacao
    {
        public string SessionId;
        public double IdUsuario;
        public bool GravarLog;
        public string IdNotificacao;
        public bool Recebimento;
        public Componentes.TTipoPush Tipo;
    }

    public class TDuplicaPermissoes
    {
        public double IdUsuario;
        public bool GravarLog;
        public string SessionId;
        public double IdUsuarioOrigem;
        public double IdUsuarioDestino;
    }

    public class TEncaminhaAtendimento
    {
        public string SessionId;
        public bool GravarLog;
        public double IdUsuario;
        public double IdChat;
        public double IdUsuarioDestino;
    }

    public class TEncaminhaLeads
    {
        public string SessionId;
        public bool GravarLog;
        public double IdUsuario;
        public Componentes.TEncaminhaLeadsItem[] ListaLeads;
    }

    public class TEnviaEmail
    {
        public string BodyEML;
        public string ImapFolder;
        public string ImapPassword;
        public int ImapPorta;
        public bool ImapSSL;
        public string ImapServer;
        public string ImapUser;
        public string Mime;
    }

    /// <summary>
    /// Origem uses the TOrigemNotificacao type, while TPushNotificacao stores origin as an int.
    /// </summary>
    public class TEnviaPush
    {
        public double IdUsuario;
        public bool GravarLog;
        public string SessionId;
        public double IdCliente;
        public string Titulo;
        public string Mensagem;
        public Componentes.TOrigemNotificacao Origem;
        public int IdEmpresa;
        public int Km;
        public string Chassi;
    }

    /// <summary>
    /// DataHoraAgendada is a string that goes with the Agendamento flag. The type does not require
    /// it when that flag is true.
    /// </summary>
    public class TEnviaSMS
    {
        public bool Agendamento;
        public string DataHoraAgendada;
        public bool GravarLog;
        public double IdAtendimento;
        public double IdCliente;
        public int IdEmpresa;
        public double IdUsuario;
        public string SessionId;
        public string TelefoneDestino;
        public string Texto;
    }

    public class TExcluiUsuario
    {
        public double IdUsuario;
        public bool GravarLog;
        public string SessionId;
        public double IdUsuarioExcluir;
    }

    /// <summary>
    /// Comandos is null until assigned.
    /// </summary>
    public class TExecutaComandos
    {
        public string[] Comandos;
        public bool GravarLog;
        public double IdUsuario;
        public string SessionId;
    }

    public class TExecutaSQLString
    {
        public string ComandoSQL;
        public bool GravarLog;
        public double IdUsuario;
        public string SessionId;
    }

    public class TExtraFotoUpload
    {
        public string FTPUsuario;
        public string FTPSenha;
        public string FTPDiretorio;
        public string UrlIIS;
        public Componentes.TExtraFotoUploadRevenda[] ListaEmpresas;
        public string FTPHost;
    }

    public class TFechaSessao
    {
        public string ConfiguracoesUsuario;
        public bool GravarLog;
        public double IdUsuario;
        public string SessionId;
        public string TokenId;
    }

    public class TGraficoConjunto
    {
        public Componentes.TGraficoItem[] Itens;
    }

    public class TGravaLog
    {
        public string Texto;
    }

    /// <summary>
    /// Opcao and Operacao are two separate strings. IdUsuarioAgendado is int while IdUsuario is
    /// double, and both time fields are strings.
    /// </summary>
    public class TIncluiAgendamento
    {
        public string ComandoUpdate;
        public string DataHoraFin;
        public string DataHoraIni;
        public string DescProvidencia;
        public bool GravarLog;
        public double IdAgendamento;
        public double IdAtendimento;
        public double IdCliente;
        public int IdEmpresa;
        public double IdUsuario;
        public int IdUsuarioAgendado;
        public string Mensagem;
        public int MotivoVendaPerdida;
        public string Opcao;
        public string Operacao;
        public string SessionId;
        public string State;
        public bool TipoAusencia;
        public int IdOrigemTrafego;
        public bool OrigemAplicativo;
    }

    /// <summary>
    /// IdCliente here and Operacao.Cliente are separate double fields, and nothing copies one into
    /// the other.
    /// </summary>
    public class TIncluiAgendamentoDMS
    {
        public double IdUsuario;
        public bool GravarLog;
        public string SessionId;
        public double IdCliente;
        public int IdEmpresa;
        public Componentes.TMobIncluiAgendamento Operacao = new Componentes.TMobIncluiAgendamento();
    }

    public class TIncluiAprovacao
    {
        public double IdUsuario;
        public bool GravarLog;
        public string SessionId;
        public double IdCliente;
        public string Descricao;
        public Componentes.TTipoAprovacao Tipo;
        public int IdEmpresa;
        public string CampoAux1;
        public string CampoAux2;
    }

    /// <summary>
    /// TamanhoByte is a double, which counts bytes exactly up to 2^53.
    /// </summary>
    public class TIncluiArquivo
    {
        public string Bucket;
        public string Descricao;
        public bool GravarLog;
        public int IdEmpresa;
        public double IdUsuario;
        public bool OrigemCampanha;
        public string SessionId;
        public double TamanhoByte;
        public string Tipo;
    }

    /// <summary>
    /// IdUsuarioEncaminhado and IdUsuarioAcao default to 0 when not set.
    /// </summary>
    public class TIncluiAtendimento
    {
        public string SessionId;
        public double IdUsuario;
        public bool GravarLog;
        public int IdEmpresa;
        public double IdCliente;
        public string DescricaoAtendimento;
        public string Origem;
        public bool LeadPendente;
        public int IdOrigemTrafego;
        public bool IniciativaAtivo;
        public bool OrigemAplicativo;
        public double IdUsuarioEncaminhado;
        public double IdUsuarioAcao;
    }

    /// <summary>
    /// It carries no session fields. Preco is a double, so decimal prices are approximated in
    /// binary.
    /// </summary>
    public class TIncluiAtendimentoDMS
    {
        public int Empresa;
        public int Revenda;
        public double Cliente;
        public string Modelo;
        public string DescricaoContato;
        public string OrigemContato;
        public string AtivoPassivo;
        public bool OrigemIntegracao;
        public string NovoUsado;
        public double Preco;
        public string Veiculo;
        public string DesModelo;
        public string Placa;
        public double IdUsuario;
    }

    /// <summary>
    /// TipoPush is an int, while TConfirmaLeituraNotificacao.Tipo uses the TTipoPush type.
    /// </summary>
    public class TIncluiCampanha
    {
        public string BodyEML;
        public bool GravarLog;
        public int IdEmpresa;
        public double IdUsuario;
        public Componentes.TDestinatario[] ListaDestinatarios;
        public string MensagemSMS;
        public string NomeCampanha;
        public string SessionId;
        public string TipoEmailSms;
        public int TipoPush;
    }

    public class TIncluiProvidencia
    {
        public string SessionId;
        public double IdUsuario;
        public bool GravarLog;
        public double IdAtendimento;
        public Componentes.TTipoFormaContato FormaContato;
        public string Descricao;
        public double IdSMS;
        public double IdUsuarioAcao;
        public double IdUsuarioEncaminhado;
        public string DataHoraNovo;
        public Componentes.TTipoProvidencia TipoProvidencia;
        public int IdMotivo;
    }

    /// <summary>
    /// DataNascimento is nullable, so an unknown date stays null instead of DateTime.MinValue.
    /// </summary>
    public class TIncluiUsuario
    {
        public string Login;
        public string Senha;
        public string Email;
        public string Nome;
        public int IdEmpresaGrupo;
        public string CPF;
        public Nullable<System.DateTime> DataNascimento;
        public string Telefone;
        public int IdCategoriaCliente;
        public string TokenId;
        public string SistemaOperacional;
        public bool Homologacao;
    }

    public class TItens
    {
        public string[] JSON;
    }

    /// <summary>
    /// Objetos uses TParametroSQL, the same element type as TBuscaDados.FiltroParametros.
    /// </summary>
    public class TItens2
    {
        public Componentes.TParametroSQL[] Objetos;
    }

    /// <summary>
    /// VersaoPrograma is int while VersaoApp is a string. LoginClient, LoginClientMobile and
    /// LoginApp are independent flags.
    /// </summary>
    public class TLogin
    {
        public string ComputerName;
        public string Login;
        public string Programa;
        public string Senha;
        public int VersaoPrograma;
        public string VersaoApp;
        public string WindowsUser;
        public string SistemaOperacional;
        public string TokenID;
        public bool LoginClient;
        public bool LoginClientMobile;
        public bool LoginApp;
        public int IdEmpresa;
        public int IdEmpresaGrupo;
        public string DeviceName;
        public bool Homologacao;
    }

    /// <summary>
    /// Dados is created with new and has its own Erro and MensagemErro, separate from this
    /// object's.
    /// </summary>
    public class TMobAtualizaAgendaOficinaResultado
    {
        public bool Erro;
        public string MensagemErro;
        public bool SessaoValida;
        public Componentes.TMobBuscaDadosAgendaOficinaResultado Dados = new Componentes.TMobBuscaDadosAgendaOficinaResultado();
    }

    /// <summary>
    /// UsuarioAcao is int while IdUsuario is double. DataNascimento is nullable.
    /// </summary>
    public class TMobAtualizaCadastro
    {
        public string Nome;
        public string Email;
        public string CPF;
        public Nullable<System.DateTime> DataNascimento;
        public string Telefone;
        public double IdClienteDMS;
        public int Empresa;
        public int Revenda;
        public bool AtualizaCadastro;
        public double IdUsuario;
        public int UsuarioAcao;
        public string Origem;
    }

    public class TMobAtualizaCadastroResultado
    {
        public bool Erro;
        public string MensagemErro;
        public double IdClienteDMS;
    }

    public class TMobAtualizaCadastroVeiculo
    {
        public double IdUsuario;
        public int UsuarioAcao;
        public int Empresa;
        public string Veiculo;
        public string OperacaoDespachante;
        public string ComentarioDespachante;
    }

    /// <summary>
    /// Data1Venda is a string. ClienteProprietario is int, unlike the double client ids elsewhere.
    /// </summary>
    public class TMobAtualizaFichaVeiculo
    {
        public double IdUsuario;
        public string Operacao;
        public int UsuarioAcao;
        public string Chassi;
        public string Modelo;
        public string Placa;
        public int AnoFabricacao;
        public int AnoModelo;
        public string Cor;
        public string TipoPintura;
        public string TipoVeiculo;
        public string Combustivel;
        public string Engenharia;
        public string Renavam;
        public string Data1Venda;
        public int ClienteProprietario;
        public int Empresa;
        public int Revenda;
    }

    /// <summary>
    /// The date appears both as Data (DateTime) and DataStr (string), and nothing keeps them in
    /// step.
    /// </summary>
    public class TMobBuscaAgendamentos
    {
        public int Empresa;
        public int Revenda;
        public System.DateTime Data;
        public string DataStr;
        public bool BuscaFoto;
        public bool MostraPlaca;
        public double IdUsuario;
    }

    /// <summary>
    /// HoraInicio and HoraFim are strings. TempoAtendimento and QuantidadeBlocos are separate ints,
    /// and this class derives neither from the other.
    /// </summary>
    public class TMobBuscaAgendamentosResultado
    {
        public Componentes.TMobItemConsultor[] Consultores;
        public bool Erro;
        public string MensagemErro;
        public string HoraInicio;
        public string HoraFim;
        public int TempoAtendimento;
        public int QuantidadeBlocos;
        public int ClienteConcessionaria;
    }
}
