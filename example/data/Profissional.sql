create table M_Turma (PK_Turma integer, AnoLectivo integer, FK_Ano integer, Designacao text, FK_EscolaAgrupamento integer);
insert into M_Turma values (1, 2024, 16, 'A', 1), (2, 2024, 14, 'B', 1);

create table M_Matricula (PK_Matricula integer, FK_Aluno integer, DataMatricula text, fk_averbamento integer, EscalaoAse text,
    TemComputador integer, TemInternet integer, UsaTransporte integer, AutorizaSairLivre integer, AutorizaSairAlmoco integer,
    AutorizaSairTempo integer, EncarregadoEducacao integer, AlunoComNEE integer, AlunoCEI integer, NumeroOrdemTurma integer,
    CodigoMISI_Nee integer);
insert into M_Matricula values
    (1, 5, '2024-07-15', null, 'A', 1, 1, 0, 1, 1, 1, 1, 0, 0, 3, 0),
    (2, 6, '2024-07-16', 1, null, 0, 1, 1, 0, 0, 0, 2, 1, 1, 4, 1);

create table D_Averbamento (pk_averbamento integer, Averbamento text);
insert into D_Averbamento values (1, 'Transferido');

create table D_SituacaoMatricula (PK_SituacaoMatricula integer, Abreviatura text, Descricao text);
insert into D_SituacaoMatricula values (1, 'MT', 'Matriculado'), (5, 'AN', 'Anulada');

create table D_NomeAnoEscolar (PK_NomeAnoEscolar integer, Designacao text, FK_NivelEnsino integer);
insert into D_NomeAnoEscolar values (14, '10', 5), (16, '12', 5);

create table C_Curso (PK_Curso integer, Nome text, FK_NivelEnsino integer, Cod_ME text);
insert into C_Curso values (1, 'Técnico de Informática', 5, '481039');

create table C_Disciplina (PK_Disciplina integer, NomeExtenso text);
insert into C_Disciplina values (1, 'Programação'), (2, 'Redes');

create table C_MatrizCurricular (PK_MatrizCurricular integer, FK_Curso integer, FK_Disciplina integer);
insert into C_MatrizCurricular values (1, 1, 1), (2, 1, 2);

create table C_DistribuicaoCurricular (PK_DistribuicaoCurricular integer, FK_MatrizCurricular integer);
insert into C_DistribuicaoCurricular values (1, 1), (2, 2);

create table C_ModuloCurricular (PK_ModuloCurricular integer, Codigo text, Designacao text);
insert into C_ModuloCurricular values (1, '0801', 'Algoritmia'), (2, '0802', 'Estruturas de dados'), (3, '0803', 'Redes locais');

create table M_OfertaCurricular (PK_OfertaCurricular integer, FK_DistribuicaoCurricular integer, FK_Turma integer);
insert into M_OfertaCurricular values (1, 1, 1), (2, 2, 1), (3, 1, 2);

create table M_OfertaTurno (PK_OfertaTurno integer, FK_OfertaCurricular integer, Numero integer);
insert into M_OfertaTurno values (1, 1, 1), (2, 2, 1), (3, 3, 1);

create table M_ProfessorTurno (FK_OfertaTurno integer, FK_Professor integer, Inicio text, Fim text);
insert into M_ProfessorTurno values (1, 1, '2024-09-01', '2024-12-31'), (1, 2, '2025-01-01', '2025-07-31'), (2, 3, '2024-09-01', '2025-07-31'), (3, 2, '2024-09-01', '2025-07-31');

create table M_DistribuicaoModulo (PK_DistribuicaoModulo integer, FK_OfertaCurricular integer, FK_ModuloCurricular integer, Ordem integer, CargaHoraria integer);
insert into M_DistribuicaoModulo values (1, 1, 1, 1, 50), (2, 1, 2, 2, 25), (3, 2, 3, 1, 50), (4, 3, 1, 1, 50);

create table M_LinhaMatricula (PK_LinhaMatricula integer, FK_Matricula integer, FK_SituacaoMatricula integer, FK_OfertaTurno integer, ClassificacaoFinal integer);
insert into M_LinhaMatricula values (1, 1, 1, 1, null), (2, 1, 1, 2, 15), (3, 2, 1, 3, null);

create table M_LinhaMatriculaModulo (PK_LinhaMatriculaModulo integer, FK_LinhaMatricula integer, FK_DistribuicaoModulo integer, Nota integer, DataNota text, NotaPorEquivalencia text);
insert into M_LinhaMatriculaModulo values
    (1, 1, 1, 14, '2024-11-20', 'N'), (2, 1, 2, 12, '2025-03-10', 'N'), (3, 2, 3, 15, '2025-05-10', 'S'), (4, 3, 4, 0, '2025-02-01', 'N');

create table M_Habilitacao (PK_Habilitacao integer, FK_Matricula integer, pap integer, fct integer, MediaCurso integer, DataCartaCurso text, AnoLectivoConclusao integer);
insert into M_Habilitacao values (1, 1, 17, 18, 16, '2025-07-20', 2024);

create table M_LinhaMatriculaFalta (PK_LinhaMatriculaFalta integer, FK_LinhaMatricula integer, DataFalta text);
insert into M_LinhaMatriculaFalta values (1, 2, '2024-10-15'), (2, 3, '2025-01-20');

create table M_TempoTipoFalta (FK_LinhaMatriculaFalta integer, Tempo integer, FK_TipoFalta integer);
insert into M_TempoTipoFalta values (1, 2, 1), (2, 4, 3);

create table P_ProfessorSumario (PK_ProfessorSumario integer, FK_OfertaTurno integer, FK_Turma integer, FK_Disciplina integer, DataSumario text);
insert into P_ProfessorSumario values (1, 1, 1, 1, '2024-10-03'), (2, 1, 1, 1, '2025-02-10'), (3, 1, 1, 1, '2025-02-11'), (4, 1, 1, 1, '2025-05-02');

create table D_AnoLectivo (Ano integer, P1DataFim text, P2DataInicio text, P2DataFim text, P3DataInicio text, P3DataFim text);
insert into D_AnoLectivo values (2024, '2024-12-13', '2025-01-06', '2025-04-04', '2025-04-22', '2025-06-20');

create table D_EncarregadoEducacao (PK_EncarregadoEducacao integer, Nome text, NIF text, Tipo integer, FK_Naturalidade integer,
    FK_Nacionalidade integer, Residencia text, FK_CodigoPostal integer, EMAIL text, Telefone text, FK_FormacaoProfissional integer,
    FK_Profissao integer, FK_SituacaoEmprego integer);
insert into D_EncarregadoEducacao values
    (1, 'Teresa Nunes', '202000001', 2, 620, 620, 'Largo da Fonte, 7', 1, 'teresa@mail.pt', '960000011', 4, 5221, 2),
    (2, 'Carlos Pinto', '202000002', 7, 76, 76, 'Rua Alta, 9', 2, 'carlos@mail.pt', '960000012', null, null, null);

create table D_ParentescoMISI (ID integer, Parentesco text);
insert into D_ParentescoMISI values (2, 'Mãe'), (7, 'Tio');
