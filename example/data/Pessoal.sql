create table Pessoal (PK_Pessoal integer, CF integer, Sexo text, DATA_NAS text, MORADA text, ID_CodPostal integer, DATAINIC text, ID_Categoria integer, GR text, Vinculo integer);
insert into Pessoal values
    (1, 123456789, 'F', '1978-03-02', 'Rua das Flores, 10', 1, '2004-09-01', 1, '300', 1),
    (2, 234567891, 'M', '1985-11-20', 'Avenida Central, 5', 1, '2012-09-01', 2, '550', 2),
    (3, 345678912, 'M', '1990-06-14', 'Rua Nova, 3', 1, '2019-09-01', 2, '530', 2);

create table T_CODIGOS_POSTAIS (PK_CodigoPostal integer, Codigo text, CP3 text, Localidade text);
insert into T_CODIGOS_POSTAIS values (1, '4700', '200', 'Braga');

create table ME_Acessos (PK_MEAcessos integer, VinculoContinente text);
insert into ME_Acessos values (1, 'Quadro de Agrupamento'), (2, 'Contratado');

create table CategoriaProfissional (PK_CategoriaProfissional integer, CATEGORIA text);
insert into CategoriaProfissional values (1, 'Professor do quadro'), (2, 'Professor contratado');

create table PessoalHabilitacoes (FK_Pessoal integer, Habilitacao integer);
insert into PessoalHabilitacoes values (1, 1), (1, 5), (2, 8);

create table ME_FormacaoAcademica (PK_FormacaoAcademica integer, FormacaoAcademica text);
insert into ME_FormacaoAcademica values (1, 'Licenciatura'), (5, 'Doutoramento'), (8, 'Secundário');
