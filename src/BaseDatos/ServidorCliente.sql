-- Base de datos ServidorCliente de Obrorio para MariaDB: tablas, procedimientos y datos de configuracion.
-- Se puede ejecutar de nuevo sobre una base que ya la tiene: mariadb < ServidorCliente.sql
CREATE DATABASE IF NOT EXISTS ServidorCliente;
CREATE USER IF NOT EXISTS 'obrorio'@'localhost' IDENTIFIED BY 'obrorio';
GRANT ALL PRIVILEGES ON ServidorCliente.* TO 'obrorio'@'localhost';
USE ServidorCliente;

-- ---------------------------------------------------------------- Tablas
CREATE TABLE IF NOT EXISTS TipoUsuario (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Nombre VARCHAR(50) NOT NULL
);
CREATE TABLE IF NOT EXISTS TipoRol (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Nombre VARCHAR(50) NOT NULL,
    Descripcion VARCHAR(200) NULL,
    IdTipoUsuario INT NOT NULL
);
CREATE TABLE IF NOT EXISTS Zona (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Nombre VARCHAR(50) NOT NULL,
    Descripcion VARCHAR(200) NULL
);
CREATE TABLE IF NOT EXISTS Usuario (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Nombre VARCHAR(100) NOT NULL,
    NumeroCelular VARCHAR(20) NOT NULL UNIQUE
);
CREATE TABLE IF NOT EXISTS Gabinete (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Nombre VARCHAR(50) NOT NULL UNIQUE
);
CREATE TABLE IF NOT EXISTS Puerta (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    IdGabinete INT NOT NULL,
    Numero INT NOT NULL
);
CREATE TABLE IF NOT EXISTS Protocolo (
    Id INT PRIMARY KEY,
    Nombre VARCHAR(20) NOT NULL,
    PuertoEnvio INT NOT NULL,
    PuertoEscucha INT NOT NULL
);
CREATE TABLE IF NOT EXISTS Dispositivo (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    IdGabinete INT NOT NULL,
    IdTipoProtocolo INT NOT NULL,
    Identificador INT NOT NULL,
    DireccionIP VARCHAR(15) NOT NULL,
    PuertoEscucha INT NOT NULL
);
CREATE TABLE IF NOT EXISTS Cerradura (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    IdDispositivo INT NOT NULL,
    IdPuerta INT NOT NULL,
    CodInfrarrojo VARCHAR(20) NULL,
    NumeroPuertoDispositivo INT NOT NULL,
    TiempoRetorno INT NOT NULL,
    EsActiva BOOLEAN NOT NULL DEFAULT TRUE,
    Descripcion VARCHAR(200) NULL
);
CREATE TABLE IF NOT EXISTS MensajeGSM (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Mensaje VARCHAR(500) NOT NULL,
    IdUsuario INT NOT NULL,
    FechaHora DATETIME NOT NULL
);
CREATE TABLE IF NOT EXISTS Operacion (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    IdUsuario INT NOT NULL,
    IdGabinete INT NOT NULL,
    IdPuerta INT NULL,
    IdTipoOperacion INT NOT NULL,
    IdEstadoOperacion INT NOT NULL,
    Descripcion VARCHAR(200) NULL,
    FechaHora DATETIME NOT NULL,
    IdMensajeSMS INT NULL,
    MensajeAlerta VARCHAR(200) NULL,
    GeneraNotificacion BOOLEAN NOT NULL DEFAULT FALSE
);
CREATE TABLE IF NOT EXISTS ConfiguracionModem (
    Nombre VARCHAR(20) PRIMARY KEY,
    Dato VARCHAR(50) NOT NULL
);
CREATE TABLE IF NOT EXISTS Cliente (
    Id TINYINT UNSIGNED PRIMARY KEY,
    Nombre VARCHAR(100) NOT NULL
);

-- ---------------------------------------------------------------- Datos de configuracion
-- Modem GSM: BitParada (StopBits.One = 1), Paridad (Parity.None = 0), ControlFlujo (Handshake.None = 0)
INSERT IGNORE INTO ConfiguracionModem (Nombre, Dato) VALUES
    ('NombrePuerto', '/dev/ttyUSB0'), ('BitsDatos', '8'), ('BitParada', '1'), ('Paridad', '0'),
    ('ControlFlujo', '0'), ('Velocidad', '9600'), ('Intervalos', '1000');
INSERT IGNORE INTO Protocolo (Id, Nombre, PuertoEnvio, PuertoEscucha) VALUES (1, 'UDP', 5001, 5000);
INSERT IGNORE INTO Cliente (Id, Nombre) VALUES (1, 'Obrorio');

-- ---------------------------------------------------------------- Procedimientos
DELIMITER //

CREATE OR REPLACE PROCEDURE uspCargarConfiguracionModem()
BEGIN
    SELECT c.Nombre, c.Dato FROM ConfiguracionModem c;
END //

CREATE OR REPLACE PROCEDURE uspValidarCelularUsuarioGabinete(IN NumeroCelular VARCHAR(20))
BEGIN
    SELECT u.Id FROM Usuario u WHERE u.NumeroCelular = NumeroCelular;
END //

CREATE OR REPLACE PROCEDURE uspGuardarMensajeGSM(IN MensajeGSM VARCHAR(500), IN IdUsuario INT)
BEGIN
    INSERT INTO MensajeGSM (Mensaje, IdUsuario, FechaHora) VALUES (MensajeGSM, IdUsuario, NOW());
    SELECT LAST_INSERT_ID() AS Id;
END //

CREATE OR REPLACE PROCEDURE uspGuardarOperacionMensajeGSM(IN IdUsuario INT, IN NombreGabinete VARCHAR(50),
    IN NumeroPuerta INT, IN IdTipoOperacion INT, IN IdMensajeSMS INT)
BEGIN
    -- la operacion queda Iniciada (4) sobre la puerta de ese numero en el gabinete de ese nombre
    INSERT INTO Operacion (IdUsuario, IdGabinete, IdPuerta, IdTipoOperacion, IdEstadoOperacion, Descripcion,
        FechaHora, IdMensajeSMS, GeneraNotificacion)
    SELECT IdUsuario, g.Id, p.Id, IdTipoOperacion, 4, 'Operacion por mensaje SMS', NOW(), IdMensajeSMS, FALSE
    FROM Gabinete g JOIN Puerta p ON p.IdGabinete = g.Id
    WHERE g.Nombre = NombreGabinete AND p.Numero = NumeroPuerta;
END //

CREATE OR REPLACE PROCEDURE uspCargarOperacionesXEstado(IN EstadoOperacion INT)
BEGIN
    -- el dispositivo es el que tiene las cerraduras activas de la puerta
    SELECT o.Id, o.IdUsuario, o.IdGabinete, IFNULL(o.IdPuerta, 0), o.IdTipoOperacion, o.IdEstadoOperacion,
        o.Descripcion, o.FechaHora, IFNULL(o.IdMensajeSMS, 0), o.MensajeAlerta, IFNULL(d.Id, 0),
        d.IdTipoProtocolo, d.Identificador, d.DireccionIP, d.PuertoEscucha, o.GeneraNotificacion
    FROM Operacion o
    LEFT JOIN Dispositivo d ON d.Id = (SELECT MIN(c.IdDispositivo) FROM Cerradura c
        WHERE c.IdPuerta = o.IdPuerta AND c.EsActiva)
    WHERE o.IdEstadoOperacion = EstadoOperacion
    ORDER BY o.Id;
END //

CREATE OR REPLACE PROCEDURE uspCargarCerradurasActivasXIdPuerta(IN IdPuerta INT)
BEGIN
    SELECT c.Id, c.IdDispositivo, c.CodInfrarrojo, c.IdPuerta, c.NumeroPuertoDispositivo, c.TiempoRetorno,
        c.EsActiva, c.Descripcion
    FROM Cerradura c
    WHERE c.IdPuerta = IdPuerta AND c.EsActiva
    ORDER BY c.NumeroPuertoDispositivo;
END //

CREATE OR REPLACE PROCEDURE uspCargarProtocolosTodos()
BEGIN
    SELECT p.Id, p.Nombre, p.PuertoEnvio, p.PuertoEscucha FROM Protocolo p;
END //

CREATE OR REPLACE PROCEDURE uspCargarIdCliente()
BEGIN
    SELECT c.Id FROM Cliente c LIMIT 1;
END //

DELIMITER ;
