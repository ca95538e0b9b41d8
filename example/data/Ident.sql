create table I_IdentAluno (PK_IdentAluno integer, NumeroProcesso integer, NOME text, NFiscal text, SEXO text, NASCIMENTO text,
    ID_Nacionalidade integer, ID_NaturalidadePais integer, RESIDENCIA text, ID_Codigo_Postal integer, EMAIL text, TELEFONE1 text,
    SubsidioEntidade integer, SubsidioNumero text, Codigo_Nivel_Mae integer, Codigo_Socio_Mae integer, ID_SituacaoEmp_Mae integer,
    Codigo_Nivel_Pai integer, Codigo_Socio_Pai integer, ID_SituacaoEmp_Pai integer, NElementosAgregado integer);
insert into I_IdentAluno values
    (1, 1001, 'Ana Silva', '261000001', 'F', '2010-02-11', 620, 620, 'Rua do Sol, 1', 1, 'ana@aluno.pt', '910000001', 1, '11111111111', 6, 2341, 1, 4, 5221, 2, 4),
    (2, 1002, 'Bruno Costa', '261000002', 'M', '2007-05-23', 620, 76, 'Rua da Lua, 2', 2, 'bruno@aluno.pt', '910000002', null, null, null, null, null, null, null, null, 3),
    (3, 1003, 'Carla Silva', '261000003', 'F', '2009-09-30', 620, 620, 'Rua do Sol, 1', 1, 'carla@aluno.pt', '910000003', null, null, null, null, null, null, null, null, 4),
    (4, 1004, 'Diogo Costa', '261000004', 'M', '2011-01-17', 620, 620, 'Rua da Lua, 2', 2, 'diogo@aluno.pt', '910000004', null, null, null, null, null, null, null, null, 3),
    (5, 2001, 'Eva Nunes', '261000005', 'F', '2006-12-03', 620, 620, 'Largo da Fonte, 7', 1, 'eva@aluno.pt', '910000005', null, null, null, null, null, null, null, null, 2),
    (6, 2002, 'Filipe Pinto', '261000006', 'M', '2008-04-08', 76, 76, 'Rua Alta, 9', 2, 'filipe@aluno.pt', '910000006', null, null, null, null, null, null, null, null, 5),
    (7, 1005, 'Gil Mota', '261000007', 'M', '2012-07-19', 620, 620, 'Rua Baixa, 4', 1, 'gil@aluno.pt', '910000007', null, null, null, null, null, null, null, null, 3);

create table D_Professor (PK_Professor integer, Nome text, NumeroContribuinte text, EMAIL text, Telefone text);
insert into D_Professor values
    (1, 'Rita Sousa', '123456789', 'rita@escola.pt', '930000001'),
    (2, 'Paulo Dias', '234567891', 'paulo@escola.pt', '930000002'),
    (3, 'Luís Mota', '345678912', 'luis@escola.pt', '930000003');

create table D_ProfessorGrupo (FK_Professor integer, IdEnumGrupo text);
insert into D_ProfessorGrupo values (1, '300'), (2, '550'), (3, '530');

create table D_EscolasAgrupamento (PK_EscolaAgrupamento integer, CodigoEscolaMISI text, CodigoEscola text, NomeEscola text);
insert into D_EscolasAgrupamento values (1, '402001', '402001', 'Escola Básica e Secundária de Vale Verde');

create table D_ESCOLA (CodigoEscola text, NomeEscola text);
insert into D_ESCOLA values ('152001', 'Agrupamento de Escolas de Vale Verde');

create table D_NomeAnoEscolar (PK_NomeAnoEscolar integer, NomeAbreviadoParaTurma text, Designacao text, FK_NivelEnsino integer, NomeExtensoParaTurma text);
insert into D_NomeAnoEscolar values
    (10, '6º', '6º Ano', 2, '2º Ciclo'),
    (13, '9º', '9º Ano', 3, '3º Ciclo'),
    (14, '10º', '10º Ano', 5, 'Secundário'),
    (16, '12º', '12º Ano', 5, 'Secundário');

create table D_AnoLectivo (Ano integer, P1DataFim text, P2DataInicio text, P2DataFim text, P3DataInicio text, P3DataFim text);
insert into D_AnoLectivo values (2024, '2024-12-13', '2025-01-06', '2025-04-04', '2025-04-22', '2025-06-20');
