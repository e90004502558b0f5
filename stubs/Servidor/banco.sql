-- Dados do stand-in do back-end Torvilio (SQLite, recriado a cada início do Servidor).
-- Senhas: CRIPTOGRAFA_SENHA é a função do Servidor com o hash de Utils.CriptografaSenha.

create table GER_PARAMETRO (NOME varchar(60) primary key, VALOR varchar(200));
insert into GER_PARAMETRO values ('VERSAO_MINIMA_MOBILE', '10');  -- módulo Geral: versionName 1.15 manda 15
insert into GER_PARAMETRO values ('VERSAO_MINIMA_APP', '2');      -- módulo ClienteFinal manda 2
insert into GER_PARAMETRO values ('DOMINIO_GRUPO', 'torvilio');
insert into GER_PARAMETRO values ('MARCA', 'TORVILIO');
insert into GER_PARAMETRO values ('S3_BUCKET', 'agenda-torvilio');
insert into GER_PARAMETRO values ('S3_USUARIO', 'AKIASTANDIN000000000');
insert into GER_PARAMETRO values ('S3_SENHA', 'segredo-do-stand-in');
insert into GER_PARAMETRO values ('S3_PASTA_EXTERNA', 'externo/');

create table GER_SESSAO (ID_USUARIO integer primary key, SESSION_ID varchar(40), DTA_LOGIN datetime);
create table REQUISICAO (ID integer primary key autoincrement, ENDPOINT varchar(100), JSON text, DTA_HORA datetime);

create table GER_EMPRESA_GRUPO (ID integer primary key, ID_GRUPO integer, NOME varchar(60));
insert into GER_EMPRESA_GRUPO values (1, 1, 'Torvilio Eventos');

create table GER_CIDADE (ID integer primary key, NOME varchar(60), UF char(2));
insert into GER_CIDADE values (1, 'Montenegro', 'RS');
insert into GER_CIDADE values (2, 'Porto Alegre', 'RS');

create table FAT_CATEGORIA_CLIENTE (ID integer primary key, ID_EMPRESA_GRUPO integer, DES_CATEGORIA varchar(60), VISIVEL_APP integer);
insert into FAT_CATEGORIA_CLIENTE values (1, 1, 'Cliente', 1);
insert into FAT_CATEGORIA_CLIENTE values (2, 1, 'Contratante', 1);

create table FAT_CLIENTE (ID integer primary key autoincrement, NOME varchar(60), LOGRADOURO varchar(60), NUMERO varchar(10),
  COMPLEMENTO varchar(30), CEP varchar(9), ID_CIDADE integer, TEL_RESIDENCIAL varchar(20), TEL_CELULAR varchar(20), CPF_CNPJ varchar(18),
  DTA_NASCIMENTO date, E_MAIL varchar(80), ID_EMPRESA_PREFERENCIA integer, ID_CATEGORIA integer, DTA_VENCIMENTO_HABILITACAO date,
  ID_ARQUIVO_FOTO integer, DTA_ULTIMA_ATUALIZACAO datetime);
insert into FAT_CLIENTE (ID, NOME, LOGRADOURO, NUMERO, COMPLEMENTO, CEP, ID_CIDADE, TEL_RESIDENCIAL) values (1, 'Torvilio Matriz', 'Rua Ramiro Barcelos', '100', null, '95780-000', 1, '(51) 3632-0000');
insert into FAT_CLIENTE (ID, NOME, LOGRADOURO, NUMERO, COMPLEMENTO, CEP, ID_CIDADE, TEL_RESIDENCIAL) values (2, 'Torvilio Porto Alegre', 'Av. Ipiranga', '2000', 'sala 3', '90160-000', 2, '(51) 3333-0000');
insert into FAT_CLIENTE (ID, NOME, TEL_CELULAR, CPF_CNPJ, DTA_NASCIMENTO, E_MAIL, ID_EMPRESA_PREFERENCIA, ID_CATEGORIA, DTA_ULTIMA_ATUALIZACAO)
  values (3, 'Administrador', '(51) 99999-0000', '529.982.247-25', '1980-03-15 00:00:00', 'admin@torvilio.example', 1, 1, '2024-01-10 09:30:00');
insert into FAT_CLIENTE (ID, NOME, TEL_CELULAR, CPF_CNPJ, DTA_NASCIMENTO, E_MAIL, ID_EMPRESA_PREFERENCIA, ID_CATEGORIA, DTA_ULTIMA_ATUALIZACAO)
  values (4, 'Maria Cliente', '(51) 98765-4321', '111.444.777-35', '1990-07-20 00:00:00', 'maria@cliente.example', 2, 2, '2024-02-01 14:00:00');

create table GER_EMPRESA (ID integer primary key, ID_EMPRESA_GRUPO integer, EMPRESA_DMS integer, REVENDA_DMS integer, NOME varchar(60),
  ID_CLIENTE integer, DISPONIVEL_AGENDAMENTOS integer, LISTA_EMPRESAS_FILTRO varchar(100), VERSAO_FOTO integer, ATIVO integer);
insert into GER_EMPRESA values (1, 1, 1, 1, 'Torvilio Matriz', 1, 1, null, 1, 1);
insert into GER_EMPRESA values (2, 1, 1, 2, 'Torvilio Porto Alegre', 2, 1, null, 1, 1);

create table GER_USUARIO (ID integer primary key autoincrement, LOGIN varchar(80), SENHA varchar(64), NOME varchar(60), E_MAIL varchar(80),
  ID_EMPRESA_GRUPO integer, ID_EMPRESA_PADRAO integer, ID_CLIENTE integer, ID_DEPARTAMENTO integer, ID_ARQUIVO_FOTO integer,
  SILENCIAR_FORA_EXPEDIENTE integer, USUARIO_MOBILE integer, ATIVO integer);
insert into GER_USUARIO values (1, 'admin', CRIPTOGRAFA_SENHA('1234'), 'Administrador', 'admin@torvilio.example', 1, 1, 3, 1, null, 0, 0, 1);
insert into GER_USUARIO values (2, 'carla', CRIPTOGRAFA_SENHA('4321'), 'Carla Souza', 'carla@torvilio.example', 1, 2, null, 1, null, 0, 0, 1);
-- usuário do módulo ClienteFinal: o app manda o login com o DominioLogin do VariaveisLocais
insert into GER_USUARIO values (3, 'maria@agendatorvilio', CRIPTOGRAFA_SENHA('1234'), 'Maria Cliente', 'maria@cliente.example', 1, 2, 4, null, null, 0, 1, 1);

create table GER_FUNCAO_USUARIO (ID_USUARIO integer, FUNCAO integer, MENU integer);

create table ITEM_GRUPO (ID integer primary key, ID_EMPRESA_GRUPO integer, DESCRICAO varchar(60), TIPO_PECA integer);
insert into ITEM_GRUPO values (1, 1, 'Instrumentos', 0);
create table ITEM_ESTOQUE (ID integer primary key, ID_GRUPO integer, ITEM_COD_PUB varchar(20), DESCRICAO varchar(60), PRECO numeric(15,2), QTD_MINIMA numeric(15,2));
insert into ITEM_ESTOQUE values (1, 1, 'CAB-10', 'Cabo P10 5m', 49.9, 2);
insert into ITEM_ESTOQUE values (2, 1, 'PAL-01', 'Palheta média', 2.5, 20);

create table GER_HORARIO (ID integer primary key, ID_EMPRESA_GRUPO integer, DESCRICAO varchar(60), HORA1_INI datetime, HORA1_FIM datetime, HORA2_INI datetime, HORA2_FIM datetime);
insert into GER_HORARIO values (1, 1, 'Semana', '1900-01-01 08:00:00', '1900-01-01 12:00:00', '1900-01-01 13:30:00', '1900-01-01 18:00:00');
insert into GER_HORARIO values (2, 1, 'Sábado', '1900-01-01 08:00:00', '1900-01-01 12:00:00', null, null);
insert into GER_HORARIO values (3, 1, 'Domingo', '1900-01-01 00:00:00', '1900-01-01 00:00:00', null, null);

create table GER_DEPARTAMENTO (ID integer primary key, ID_EMPRESA_GRUPO integer, DESCRICAO varchar(60), TIPO integer, ATIVO integer, DISPONIVEL_CHAT integer,
  ID_HORARIO_SEMANA integer, ID_HORARIO_SABADO integer, ID_HORARIO_DOMINGO integer);
insert into GER_DEPARTAMENTO values (1, 1, 'Agenda', 1, 1, 1, 1, 2, 3);
insert into GER_DEPARTAMENTO values (2, 1, 'Contratos', 2, 1, 1, 1, 2, 3);
create table GER_DEPARTAMENTO_USUARIO (ID_DEPARTAMENTO integer, ID_EMPRESA integer, ID_USUARIO integer);
insert into GER_DEPARTAMENTO_USUARIO values (1, 1, 1);
insert into GER_DEPARTAMENTO_USUARIO values (2, 1, 2);

create table CHAT_CAPA (ID integer primary key autoincrement, ID_CLIENTE integer, ID_EMPRESA integer, ID_DEPARTAMENTO integer, ID_USUARIO_TOMADOR integer,
  ID_USUARIO_ULTIMA_MENSAGEM integer, ID_ATENDIMENTO integer, ASSUNTO varchar(100), ULTIMA_MENSAGEM varchar(500), DTA_INICIO datetime,
  DTA_ULTIMA_MENSAGEM datetime, ANDAMENTO integer, EXCLUIDO_CLIENTE integer, OCULTAR integer, ENCERRAMENTO_SOLICITADO integer);
insert into CHAT_CAPA values (1, 3, 1, 1, 2, 2, null, 'Orçamento de show', 'Podemos fechar para junho.', '2024-05-02 10:00:00', '2024-05-02 10:15:00', 1, 0, 0, 0);
insert into CHAT_CAPA values (2, 4, 2, 2, 1, 3, null, 'Contrato de formatura', 'Enviei os dados do evento.', '2024-05-10 16:00:00', null, 1, 0, 0, 0);
create table CHAT_ITEM (ID integer primary key autoincrement, ID_CHAT integer, ID_USUARIO integer, MENSAGEM varchar(500), DTA_MENSAGEM datetime, DTA_LEITURA datetime);
insert into CHAT_ITEM values (1, 1, 1, 'Qual o valor para junho?', '2024-05-02 10:00:00', '2024-05-02 10:05:00');
insert into CHAT_ITEM values (2, 1, 2, 'Podemos fechar para junho.', '2024-05-02 10:15:00', null);

create table GER_NOTIFICACAO (ID integer primary key autoincrement, ID_CLIENTE integer, ID_USUARIO integer, TITULO varchar(100), MENSAGEM varchar(500),
  KM integer, CHASSI varchar(30), ORIGEM_NOTIFICACAO integer, ID_EMPRESA integer, DTA_ENVIO datetime, DTA_LEITURA datetime);
insert into GER_NOTIFICACAO values (1, 4, null, 'Contrato', 'Seu contrato de formatura foi confirmado.', null, null, 1, 2, '2024-05-11 09:00:00', null);
insert into GER_NOTIFICACAO values (2, 4, null, 'Lembrete', 'Já lida.', null, null, 1, 2, '2024-05-01 09:00:00', '2024-05-01 10:00:00');

create table GER_ARQUIVO (ID integer primary key autoincrement, DTA_MODIFICACAO datetime, ID_USUARIO integer, TIPO varchar(10), BUCKET varchar(60),
  CAMINHO_RELATIVO varchar(200), ID_ARQUIVO_PACOTE integer, ID_EMPRESA_GRUPO integer);

-- Agenda das bandas
create table CAD_CLIENTE (CLIENTE integer primary key, NOME varchar(60), CLIBANDA integer);
insert into CAD_CLIENTE values (10, 'Banda Alegria', 5010);
insert into CAD_CLIENTE values (11, 'Banda Estrela', 5011);
insert into CAD_CLIENTE values (12, 'Banda Cometa', 5012);

create table GER_USUARIO_BANDA (ID_USUARIO integer, ID_BANDA integer, PRINCIPAL char(1));
insert into GER_USUARIO_BANDA values (1, 10, 'N');
insert into GER_USUARIO_BANDA values (1, 11, 'S');
insert into GER_USUARIO_BANDA values (2, 12, 'S');

create table CAD_AGENDA (AGENDA integer primary key autoincrement, BANDA integer, CLIENTE integer, CONTRATO integer, DATA datetime, EXCLUIDO char(1) default 'N', LOCAL varchar(100));
insert into CAD_AGENDA (BANDA, CLIENTE, CONTRATO, DATA, EXCLUIDO, LOCAL) values (11, 5011, 1512, '2026-06-13 21:00:00', 'N', 'Montenegro Salão Paroquial');
insert into CAD_AGENDA (BANDA, CLIENTE, CONTRATO, DATA, EXCLUIDO, LOCAL) values (11, 5011, 0, '2026-05-30 22:00:00', 'N', 'Clube Harmonia');
insert into CAD_AGENDA (BANDA, CLIENTE, CONTRATO, DATA, EXCLUIDO, LOCAL) values (11, 5011, 0, '2026-06-06 21:00:00', 'S', 'Festa cancelada');
insert into CAD_AGENDA (BANDA, CLIENTE, CONTRATO, DATA, EXCLUIDO, LOCAL) values (11, 5011, null, '2026-07-04 20:00:00', 'N', 'CTG Porteira Aberta');
insert into CAD_AGENDA (BANDA, CLIENTE, CONTRATO, DATA, EXCLUIDO, LOCAL) values (10, 5010, 1530, '2026-06-20 21:30:00', 'N', 'Sociedade Ginástica');
insert into CAD_AGENDA (BANDA, CLIENTE, CONTRATO, DATA, EXCLUIDO, LOCAL) values (10, 5010, 0, '2026-08-15 19:00:00', 'N', 'Praça Central');
insert into CAD_AGENDA (BANDA, CLIENTE, CONTRATO, DATA, EXCLUIDO, LOCAL) values (12, 5012, 0, '2026-06-27 21:00:00', 'N', 'Salão Comunitário');
