-- Base de datos de ejemplo del sustituto de SQL Server (stubs/SqlServer): ServidorTds la crea como Tienda.db.
CREATE TABLE Productos (
    Id int PRIMARY KEY NOT NULL,
    Nombre nvarchar(50) NOT NULL,
    Precio decimal(10,2),
    Stock bigint,
    Activo bit,
    Peso float,
    Alta datetime,
    Codigo uniqueidentifier,
    Foto varbinary(100),
    Hora time
);
INSERT INTO Productos VALUES (1, 'Manzana', 1.25, 100, 1, 0.2, '2024-01-15 10:30:00', '6f9619ff-8b86-d011-b42d-00c04fc964ff', x'0102', '08:15:30');
INSERT INTO Productos VALUES (2, 'Pera', 1.50, 80, 1, 0.18, '2024-02-01 09:00:00', '7a9619ff-8b86-d011-b42d-00c04fc964ff', NULL, NULL);
INSERT INTO Productos VALUES (3, 'Uva', 3.10, 0, 0, 0.5, NULL, NULL, NULL, '17:00:00');

CREATE TABLE LineasPedido (
    Pedido int NOT NULL,
    Linea int NOT NULL,
    Producto int NOT NULL,
    Cantidad int,
    PRIMARY KEY (Pedido, Linea)
);
INSERT INTO LineasPedido VALUES (1, 1, 1, 10);
INSERT INTO LineasPedido VALUES (1, 2, 2, 5);
INSERT INTO LineasPedido VALUES (2, 1, 3, 2);

CREATE TABLE Registro (
    Fecha datetime,
    Texto nvarchar(200)
);
INSERT INTO Registro VALUES ('2024-03-01 08:00:00', 'Alta de productos');
INSERT INTO Registro VALUES ('2024-03-02 12:15:00', 'Primer pedido');
