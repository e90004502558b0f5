/*
 * Enumerations shared by the components. Where no value is given, members are numbered from 0 in
 * declaration order, so inserting or reordering a member changes the numbers of those after it.
 * The empty enums have no named members, and their values exist only as numbers cast into them.
 */
namespace Componentes
{
    public enum TModuloApp
    {
        Geral,
        ClienteFinal
    }

    public enum TTipoConfiguracao
    {
        CARREGAR,
        GRAVAR
    }

    public enum TTipoLocalServicos
    {
        LOCAL_PRINCIPAL,
        LOCAL_DMS
    }

    public enum TTipoBanco
    {
        ORACLE,
        SQLSERVER,
        FIREBIRD,
        SQLITE
    }

    // Códigos das funções do dicionário (TFuncao.Funcao enviadas no login).
    public enum TDicFuncao
    {
        /// <summary>
        /// Explicit codes starting at 1 keep each value fixed regardless of member order; 0 names
        /// no member.
        /// </summary>
        MenuLead = 1,
        FuncaoConsultaOutrosUsuarios = 2,
        FuncaoVisualizaChatMesmoDepartamento = 3,
        FuncaoVisualizaTodosAgendamentosOficina = 4
    }

    public enum TMontaUrlTipo
    {
        MODELO,
        PROMOCAO,
        ESTOQUE,
        LOJA,
        CATALOGO,
        PERFIL,
        USUARIO,
        DIVERSA
    }

    public enum TTipoRecurso
    {
        IMAGEM,
        GIF,
        LINK_YOUTUBE
    }

    public enum TTipoMovimentoEntrega
    {
        /// <summary>
        /// The first member is 0, and MOVENT_PRONTO_OK, the last of 37, is 36.
        /// </summary>
        MOVENT_ACESSORIO_AGE,
        MOVENT_ACESSORIO_NA,
        MOVENT_ACESSORIO_OK,
        MOVENT_ACESSORIO_NOK,
        MOVENT_AGENDA_EXCLUIDO,
        MOVENT_AGENDA_OK,
        MOVENT_AGENDA_NOK,
        MOVENT_AGENDA_REAGENDADO,
        MOVENT_ATENCAO_OK,
        MOVENT_ATENCAO_NOK,
        MOVENT_DESPACHANTE_NA,
        MOVENT_DESPACHANTE_AGE,
        MOVENT_DESPACHANTE_OK,
        MOVENT_DESPACHANTE_NOK,
        MOVENT_DESPACHANTE_EMP,
        MOVENT_ENTREGA_OK,
        MOVENT_ENTREGA_NOK,
        MOVENT_FINANCEIRO_OK,
        MOVENT_FINANCEIRO_NOK,
        MOVENT_FINANCEIRO_AGE,
        MOVENT_FINANCEIRO_REPROVADO,
        MOVENT_LAVAGEM_OK,
        MOVENT_LAVAGEM_NOK,
        MOVENT_LOCALIZACAO,
        MOVENT_REVISAO_NA,
        MOVENT_REVISAO_OK,
        MOVENT_REVISAO_NOK,
        MOVENT_SEGURO_AGE,
        MOVENT_SEGURO_NA,
        MOVENT_SEGURO_OK,
        MOVENT_SEGURO_NOK,
        MOVENT_SOFTWARE_NA,
        MOVENT_SOFTWARE_AGE,
        MOVENT_SOFTWARE_NOK,
        MOVENT_SOFTWARE_OK,
        MOVENT_PRONTO_NOK,
        MOVENT_PRONTO_OK
    }

    // Tipos só levados nos objetos trocados com o servidor (valor numérico).
    public enum TTipoPush
    {
    }

    /// <summary>
    /// With no members, any value of this type, including the default 0, prints as its number.
    /// </summary>
    public enum TOrigemNotificacao
    {
    }

    public enum TTipoAprovacao
    {
    }

    public enum TTipoVersao
    {
    }

    public enum TTipoFormatoDado
    {
    }

    public enum TTipoFormaContato
    {
    }

    public enum TTipoProvidencia
    {
    }

    public enum TBandeira
    {
    }
}

namespace AgendaTorvilio.DTO
{
    public enum StatusBarColorStack
    {
        /// <summary>
        /// The sole member, and as value 0 also the default of this type.
        /// </summary>
        Black
    }
}
