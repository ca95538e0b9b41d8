create table M_Turma (PK_Turma integer, AnoLectivo integer, Designacao text, FK_Escola integer, dadosextra text);
insert into M_Turma values
    (1, 2024, 'A', 1, '{"Dados":"{\"TurmaPIEF\":false}"}'),
    (2, 2024, 'A', 1, null),
    (3, 2024, 'B', 1, null),
    (4, 2024, 'P', 1, '{"Dados":"{\"TurmaPIEF\":true}"}');

create table M_Matricula (PK_Matricula integer, FK_Aluno integer, FK_Turma integer, FK_AnoNaTurma integer, fk_nivel integer,
    FK_SituacaoDaMatricula integer, DataMatricula text, DataSituacaoDaMatricula text, TransitaExtenso text, EscalaoAse text,
    AlunoComEnsinoArticulado integer, TemComputador integer, TemInternet integer, UsaTransporte integer, AutorizaSairLivre integer,
    AutorizaSairAlmoco integer, AutorizaSairTempo integer, FK_EncarregadoEducacao integer, AlunoComNEE integer, CEI integer,
    NumeroOrdemTurma integer, ReduzTurma integer);
insert into M_Matricula values
    (1, 1, 1, 13, 13, 1, '2024-07-10', '2024-09-12', 'Transita', 'A', 1, 1, 1, 0, 0, 1, 0, 1, 0, 0, 1, 0),
    (2, 2, 2, 16, 16, 1, '2024-07-11', null, null, null, 0, 1, 1, 1, 1, 1, 1, 2, 0, 0, 2, 2),
    (3, 3, 3, 14, 14, 1, '2024-07-12', null, '', 'B', 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 3, 1),
    (4, 4, 4, 10, 10, 1, '2024-07-13', null, 'Não Transita', null, 0, 0, 0, 0, 0, 0, 0, 2, 0, 0, 4, 0);

create table C_Curso (PK_Curso integer, Nome text, DecretoLei text);
insert into C_Curso values (1, 'Ensino Básico', 'DL 55/2018'), (2, 'Ciências e Tecnologias', 'DL 55/2018');

create table C_Disciplina (PK_Disciplina integer, NomeExtenso text);
insert into C_Disciplina values (1, 'Português'), (2, 'Matemática');

create table C_MatrizCurricular (PK_MatrizCurricular integer, FK_Curso integer, FK_Disciplina integer);
insert into C_MatrizCurricular values (1, 1, 1), (2, 1, 2), (3, 2, 1), (4, 2, 2);

create table M_OfertaCurricular (PK_OfertaCurricular integer, FK_MatrizCurricular integer, FK_Turma integer);
insert into M_OfertaCurricular values (1, 1, 1), (2, 3, 2), (3, 4, 2), (4, 3, 3), (5, 1, 4);

create table M_OfertaTurno (PK_OfertaTurno integer, FK_OfertaCurricular integer, Numero integer);
insert into M_OfertaTurno values (1, 1, 1), (2, 2, 1), (3, 3, 1), (4, 4, 1), (5, 5, 1);

create table M_OfertaProfessor (FK_OfertaTurno integer, FK_Professor integer);
insert into M_OfertaProfessor values (1, 1), (2, 1), (3, 2), (4, 2), (5, 1);

create table M_LinhaMatricula (PK_LinhaMatricula integer, FK_Matricula integer, FK_OfertaTurno integer, TransitaAno integer);
insert into M_LinhaMatricula values (1, 1, 1, 1), (2, 2, 2, 1), (3, 2, 3, 0), (4, 3, 4, null), (5, 4, 5, 0);

create table D_AvaliacaoMatricula (PK_AvaliacaoMatricula integer, Avaliacao text);
insert into D_AvaliacaoMatricula values (1, 'Aprovado');

create table M_AvaliacaoMatriculaTurma (FK_Matricula integer, FK_Turma integer, FK_AvaliacaoMatricula integer);
insert into M_AvaliacaoMatriculaTurma values (2, 2, 1);

create table M_LinhaMatriculaNotas (PK_LinhaMatriculaNota integer, FK_LinhaMatricula integer, Nota1P text, Nota2P text, Nota3P text,
    Nota1PPositiva integer, Nota2PPositiva integer, Nota3PPositiva integer);
insert into M_LinhaMatriculaNotas values
    (1, 1, '4', '4', '5', 1, 1, 1),
    (2, 2, '15', '16', '17', 1, 1, 1),
    (3, 3, '8', '(9)', '9', 0, 0, 0);

create table M_LinhaMatriculaNotasSecundario (pk_linhamatriculanotassecundario integer, FK_LinhaMatriculaNotas integer,
    Nota_CIF text, Nota_CFD text, Nota_CE_1_1 integer, Nota_CE_2 integer);
insert into M_LinhaMatriculaNotasSecundario values (1, 2, '16', '16', 15, null), (2, 3, '9', '10', 8, 12);

create table M_LinhaMatriculaNotasIntercalares (PK_LinhaMatriculaNotasIntercalares integer, FK_LinhaMatricula integer,
    Nota1P text, Nota2P text, Nota3P text, Nota1PPositiva integer, Nota2PPositiva integer, Nota3PPositiva integer);
insert into M_LinhaMatriculaNotasIntercalares values (1, 1, '3', '4', '', 1, 1, null);

create table D_RegistoExames (pk_registoExames2_3Ciclo integer, FK_Aluno integer, AnoLectivo integer, DataExame text,
    FK_Disciplina integer, NotaExame1Fase integer, NotaExame2Fase integer, CreatedOn text);
insert into D_RegistoExames values (1, 1, 2024, '2025-06-18', 2, 4, 0, '2025-06-18'), (2, 1, 2024, '2024-06-19', 1, 3, 0, '2024-06-19');

create table M_MatriculaFalta (PK_MatriculaFalta integer, FK_LinhaMatricula integer, DataFalta text, HoraInicio text, FK_TipoFalta integer);
insert into M_MatriculaFalta values (1, 1, '2024-10-07', '08:15', 1), (2, 2, '2024-11-12', '10:20', 4), (3, 5, '2025-02-03', '09:00', 2);

create table P_ProfessorSumario (PK_ProfessorSumario integer, FK_OfertaTurno integer, FK_Turma integer, FK_Disciplina integer, DataSumario text);
insert into P_ProfessorSumario values
    (1, 1, 1, 1, '2024-10-01'), (2, 1, 1, 1, '2024-10-02'), (3, 1, 1, 1, '2025-02-04'), (4, 1, 1, 1, '2025-05-06'), (5, 2, 2, 1, '2024-10-03');

create table D_EncarregadoEducacao (PK_EncarregadoEducacao integer, Nome text, NIF text, Tipo integer, FK_Naturalidade integer,
    FK_Nacionalidade integer, Residencia text, FK_CodigoPostal integer, EMAIL text, Telefone text, FK_FormacaoProfissional integer,
    FK_Profissao integer, FK_SituacaoEmprego integer);
insert into D_EncarregadoEducacao values
    (1, 'Maria Silva', '201000001', 2, 620, 620, 'Rua do Sol, 1', 1, 'maria@mail.pt', '960000001', 6, 2341, 1),
    (2, 'José Costa', '201000002', 1, 620, 620, 'Rua da Lua, 2', 2, 'jose@mail.pt', '960000002', null, null, null),
    (3, 'Rosa Mota', '201000003', 2, 620, 620, 'Rua Baixa, 4', 1, 'rosa@mail.pt', '960000003', null, null, null);

create table U_Parentesco (PK_Parentesco integer, Descricao text);
insert into U_Parentesco values (1, 'Pai'), (2, 'Mãe');
