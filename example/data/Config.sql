create table SituacaoMatricula (PK_SituacaoMatricula integer, Abreviatura text, Descricao text);
insert into SituacaoMatricula values (1, 'MT', 'Matriculado');

create table Escolas_MISI (Cod_Escola text, Nome text, Agrup_ID text);
insert into Escolas_MISI values ('402001', 'Escola Básica e Secundária de Vale Verde', '152001');

create table Agrupamentos_MISI (Cod_Agrupamento text, Nome_Agrupamento text);
insert into Agrupamentos_MISI values ('152001', 'Agrupamento de Escolas de Vale Verde');

create table Nacionalidade_MISI (PK_NacionalidadeMISI integer, Nacionalidade text);
insert into Nacionalidade_MISI values (620, 'Portuguesa'), (76, 'Brasileira');

create table T_CODIGOS_POSTAIS (ID integer, Codigo text, CP3 text, Localidade text);
insert into T_CODIGOS_POSTAIS values (1, '4700', '123', 'Braga'), (2, '4710', null, 'Braga');

create table TipoAbonoFamilia (PK_TipoAbonoFamilia integer, Descricao text);
insert into TipoAbonoFamilia values (1, 'Segurança Social');

create table FormacaoAcademica_MISI (PK_FormacaoAcademicaMISI integer, FormacaoAcademica text);
insert into FormacaoAcademica_MISI values (6, 'Licenciatura'), (4, 'Ensino secundário');

create table Profissao_MISI (PK_ProfissaoMISI integer, Profissao text, Classe_id integer);
insert into Profissao_MISI values (2341, 'Professor do ensino básico', 2), (5221, 'Comerciante', 5);

create table ClasseProfissao_MISI (PK_ClasseProfissaoMISI integer, CodClasseProf integer, Classe_Profissao text);
insert into ClasseProfissao_MISI values (2, 2, 'Especialistas das atividades intelectuais e científicas'), (5, 5, 'Trabalhadores dos serviços pessoais');

create table SituacaoEmprego_MISI (PK_SituacaoEmpregoMISI integer, CodSitEmp integer, SituacaoEmp text);
insert into SituacaoEmprego_MISI values (1, 1, 'Empregado por conta de outrem'), (2, 2, 'Trabalhador por conta própria');
