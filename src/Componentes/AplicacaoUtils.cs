/*
 * Builds the SQL text that lists chat conversations with their client, company, department and
 * last-message data, and answers permission checks against the user's function codes.
 * MontaComandoLeads assembles the query by joining fixed text with values from the configuration
 * and its arguments. It calls PermissaoFuncao to choose which visibility filter to append and
 * ListaIdsNumericos to rebuild a caller-supplied company list. The finished string is returned for
 * the caller to execute, and nothing is run here.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Componentes
{
    public static class AplicacaoUtils
    {
        /// <summary>
        /// Works in two modes. A positive idCliente limits the result to that client's
        /// conversations, with no user or date filter. Otherwise rows are limited by status or by
        /// date range, and then by who may see them. When idCliente is 0 or less and apenasAtivos
        /// is false, both dataIni and dataFim must have values, because casting a null DateTime?
        /// throws InvalidOperationException.
        /// </summary>
        public static string MontaComandoLeads(Utils ut, TConfigMobile Configuracoes, double idCliente, bool apenasAtivos, DateTime? dataIni = null, DateTime? dataFim = null, string listaEmpresas = null )
        {
            // coalesce makes DTA_ULT_MENSAGEM fall back to DTA_INICIO while no message is
            // recorded, and makes MENSAGEM_PENDENTE 0 when the last-message user is not found.
            // ORDEM is always the constant 0. The inner joins drop any conversation whose client
            // has no GER_USUARIO row with USUARIO_MOBILE = 1.
            string sqlSelect = "select A.ID, " +
                               "       C.NOME NOME_CLIENTE, " +
                               "       coalesce(A.DTA_ULTIMA_MENSAGEM, A.DTA_INICIO) DTA_ULT_MENSAGEM, " +
                               "       coalesce((select S.USUARIO_MOBILE from GER_USUARIO S where S.ID = A.ID_USUARIO_ULTIMA_MENSAGEM),0) MENSAGEM_PENDENTE, " +
                               " " +
                               "       A.ID_CLIENTE, " +
                               "       A.ID_USUARIO_TOMADOR, " +
                               "       (select Z.NOME from GER_USUARIO Z where Z.ID = A.ID_USUARIO_TOMADOR) NOME_TOMADOR, " +
                               "       A.ASSUNTO, " +
                               "       A.ID_EMPRESA, " +
                               "       A.ULTIMA_MENSAGEM, " +
                               "       X.EMPRESA_DMS, " +
                               "       X.REVENDA_DMS, " +
                               "       X.NOME NOME_EMPRESA, " +
                               "       C.ID_ARQUIVO_FOTO, " +
                               " " +
                               "       (select CA.DES_CATEGORIA from FAT_CATEGORIA_CLIENTE CA where CA.ID = C.ID_CATEGORIA) DES_CATEGORIA, " +
                               "       DEP.DESCRICAO NOME_DEPTO, " + 
                               "       A.ID_ATENDIMENTO, " +
                               "       A.DTA_INICIO, " +
                               "       A.ENCERRAMENTO_SOLICITADO, " + 
                               "       0 ORDEM, " + 
                               "       A.ANDAMENTO " + 
                               "  from CHAT_CAPA        A, " +
                               "       FAT_CLIENTE      C, " +
                               "       GER_USUARIO      D, " +
                               "       GER_EMPRESA      X, " +
                               "       GER_DEPARTAMENTO DEP " +
                               " where A.ID_CLIENTE = C.ID " +
                               "   and C.ID = D.ID_CLIENTE " +
                               "   and D.USUARIO_MOBILE = 1 " +
                               "   and A.ID_DEPARTAMENTO = DEP.ID " +
                               "   and A.ID_EMPRESA = X.ID ";

            if (idCliente > 0)
                sqlSelect += " and A.ID_CLIENTE = " + idCliente.ToString();
            else
            {
                if (apenasAtivos)
                {
                    sqlSelect += "   and A.ANDAMENTO = 1 ";
                }
                else
                {
                    sqlSelect += " and A.DTA_INICIO between " + ut.DataHoraPSQL( (DateTime)dataIni, TTipoBanco.SQLSERVER) + " and " + ut.DataHoraPSQL((DateTime)dataFim, TTipoBanco.SQLSERVER);
                }

                // Opens two parentheses that every branch below must close, so the filter reads
                // (taker is the current user) or (other condition).
                sqlSelect += "   and ((A.ID_USUARIO_TOMADOR = " + Configuracoes.IdUsuario.ToString() + ") ";

                // Holders of this function see every conversation of the listed companies. A
                // non-empty listaEmpresas replaces the configured list.
                if (PermissaoFuncao(Configuracoes, TDicFuncao.FuncaoConsultaOutrosUsuarios, false))
                {
                    if (!Utils.StringEmpty(listaEmpresas))
                        sqlSelect += " or (A.ID_EMPRESA in (" + ListaIdsNumericos(listaEmpresas) + "))) ";
                    else
                        sqlSelect += " or (A.ID_EMPRESA in (" + Configuracoes.ListaEmpresas + "))) ";
                }
                else
                {
                    sqlSelect += " or (";

                    // CASO MARCADA A FUNÇÃO VISUALIZA CHAT DO MESMO DEPARTAMENTO, SOMENTE MONSTRA 
                    // SE O CONTATO NÃO ESTIVER VINCULADO A ALGUM VENDEDOR
                    if (!PermissaoFuncao(Configuracoes, TDicFuncao.FuncaoVisualizaChatMesmoDepartamento, false))
                    {
                        sqlSelect += " A.ID_USUARIO_TOMADOR is null and ";
                    }

                    // The three closing parentheses end, in order, the subquery, the group opened
                    // after or, and the double parenthesis opened for the taker test.
                    sqlSelect += " A.ID_DEPARTAMENTO in (select B.ID_DEPARTAMENTO " +
                                 "                               from GER_DEPARTAMENTO_USUARIO B " +
                                 "                              where B.ID_DEPARTAMENTO = A.ID_DEPARTAMENTO " + 
                                 "                                and B.ID_EMPRESA = A.ID_EMPRESA " +
                                 "                                and B.ID_USUARIO = " + Configuracoes.IdUsuario.ToString() + ")))";
                }
            }

            // Column 3 is DTA_ULT_MENSAGEM. The general list therefore runs oldest first, while a
            // single client's list runs newest first.
            sqlSelect += " order by 3";

            // é um novo cliente 
            if (idCliente > 0)
            {
                sqlSelect += " desc";
            }

            return sqlSelect; 
        }

        /// <summary>
        /// Function code 0 is granted to everyone. A null FuncoesUsuario denies every other code,
        /// even when Grupo selects the group array. Otherwise the chosen array is scanned in order
        /// until a matching code is found.
        /// </summary>
        public static bool PermissaoFuncao(TConfigMobile Configuracoes, TDicFuncao idFuncao, bool Grupo)
        {
            int codFuncao = (int)idFuncao;
            if (codFuncao == 0)
                return true;

            if (Configuracoes.FuncoesUsuario == null)
                return false;

            TFuncao[] funcoes = Configuracoes.FuncoesUsuario;
            if (Grupo)
                funcoes = Configuracoes.FuncoesGrupo;

            foreach (TFuncao f in funcoes)
            {
                if (f.Funcao == codFuncao)
                    return true;
            }
            return false;
        }

        private static string ListaIdsNumericos(string lista)
        {
            // Splits on commas, trims each piece and requires it to parse as a long in invariant
            // culture, so " 3, 7" becomes "3,7". An empty piece, as in "3,,7" or a trailing comma,
            // throws ArgumentException.
            return string.Join(",", lista.Split(',').Select(s =>
            {
                if (!long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long id))
                    throw new ArgumentException("Lista de empresas inválida.", nameof(lista));
                return id.ToString(CultureInfo.InvariantCulture);
            }));
        }



    }
}
