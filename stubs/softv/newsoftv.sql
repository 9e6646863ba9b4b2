-- Stand-in for the billing program's database (NEWSOFTV), which ZenviRo.functions reads through stored procedures.
-- Plain tables for bills, their lines, payments, credit notes, customers' fiscal data and the billing companies, and the
-- procedures the functions call (parameter names as the callers send them, without @), computed from these tables.
-- Stamped invoices live in the invoicing database (BrameLix); links, UUIDs and PDFs are read across from there.
-- RPC calls must bind by name (the Maestro procedures are called with three different parameter sets): in the order of
-- information_schema.PARAMETERS, NULL for an IN parameter the caller does not send, a session variable for an OUT one.
-- Columns are always qualified with an alias, since parameter names shadow column names inside a procedure.

CREATE TABLE Companias (Clv_Compania INT PRIMARY KEY, Nombre VARCHAR(150), ID_Compania_Mizart VARCHAR(50),
  ID_Sucursal_Mizart VARCHAR(50) DEFAULT '0', CodigoPostal VARCHAR(10), Regimen VARCHAR(10));
CREATE TABLE DatosFiscales (Contrato BIGINT PRIMARY KEY, id_asociado INT NOT NULL, RFC VARCHAR(13), RazonSocial VARCHAR(250),
  UsoCFDI VARCHAR(4) DEFAULT 'G03');
-- Tipo: N bill, G global bill, M master bill. Clv_FacturaSustituida: bill whose invoice this one substitutes.
CREATE TABLE Facturas (Clv_Factura BIGINT PRIMARY KEY, Tipo CHAR(1) NOT NULL DEFAULT 'N', Contrato BIGINT, Clv_Compania INT,
  Fecha DATETIME NOT NULL, FormaPago VARCHAR(3) DEFAULT '01', MetodoPago VARCHAR(3) DEFAULT 'PUE', Condiciones VARCHAR(100) DEFAULT 'Contado',
  Moneda VARCHAR(3) DEFAULT 'MXN', TipoCambio DECIMAL(10,4) NOT NULL DEFAULT 1, Descuento DECIMAL(19,4) NOT NULL DEFAULT 0, Observacion VARCHAR(250) DEFAULT '',
  Periodicidad VARCHAR(2) DEFAULT '', Meses VARCHAR(2) DEFAULT '', Anio VARCHAR(4) DEFAULT '', Clv_FacturaSustituida BIGINT NULL,
  Cancelada TINYINT NOT NULL DEFAULT 0);
CREATE TABLE DetFacturas (Clv_Factura BIGINT, Renglon INT, Cantidad DECIMAL(12,2), NoIdentificacion VARCHAR(50), Descripcion VARCHAR(250),
  ValorUnitario DECIMAL(19,4), ClaveProdServ VARCHAR(10), ClaveUnidad VARCHAR(5), Unidad VARCHAR(30),
  TasaIva DECIMAL(8,6) NOT NULL DEFAULT 0.16, TasaIeps DECIMAL(8,6) NOT NULL DEFAULT 0, PRIMARY KEY (Clv_Factura, Renglon));
-- Monto is in the payment's currency (Moneda); the bill's TipoCambio converts it when the bill is in another currency.
CREATE TABLE Pagos (Clv_Pago BIGINT PRIMARY KEY, Clv_Factura BIGINT NOT NULL, Fecha DATETIME NOT NULL, Monto DECIMAL(19,4) NOT NULL,
  FormaPago VARCHAR(3) DEFAULT '03', Moneda VARCHAR(3) DEFAULT 'MXN');
-- Tipo: O credit note on a bill, T credit note on a master bill.
CREATE TABLE Notas (Clv_Nota BIGINT PRIMARY KEY, Tipo CHAR(1) NOT NULL DEFAULT 'O', Clv_Factura BIGINT NOT NULL, Fecha DATETIME NOT NULL,
  FormaPago VARCHAR(3) DEFAULT '15');
CREATE TABLE DetNotas (Clv_Nota BIGINT, Renglon INT, Cantidad DECIMAL(12,2), NoIdentificacion VARCHAR(50), Descripcion VARCHAR(250),
  ValorUnitario DECIMAL(19,4), ClaveProdServ VARCHAR(10), ClaveUnidad VARCHAR(5), Unidad VARCHAR(30),
  TasaIva DECIMAL(8,6) NOT NULL DEFAULT 0.16, TasaIeps DECIMAL(8,6) NOT NULL DEFAULT 0, PRIMARY KEY (Clv_Nota, Renglon));
-- Link of a bill (N, G, M), payment (P) or note (O, T) to its invoice id_cfd in BrameLix.
CREATE TABLE Rel_FacturasCFD (Clv_Factura BIGINT, Tipo CHAR(1), Clv_FacturaCFD BIGINT, Serie VARCHAR(5), Fecha DATETIME,
  Cancelada TINYINT NOT NULL DEFAULT 0, Motivo VARCHAR(250), PRIMARY KEY (Clv_Factura, Tipo, Clv_FacturaCFD));
CREATE TABLE Tbl_FacturasNoGeneradas (Id INT AUTO_INCREMENT PRIMARY KEY, Clv_Factura BIGINT, TipoFact VARCHAR(10), Obs TEXT, Fecha DATETIME);
CREATE TABLE RegimenesFiscales (Id_Regimenfiscal VARCHAR(10) PRIMARY KEY, Descripcion VARCHAR(250));
INSERT INTO RegimenesFiscales VALUES ('601','General de Ley Personas Morales'),('603','Personas Morales con Fines no Lucrativos'),
  ('605','Sueldos y Salarios e Ingresos Asimilados a Salarios'),('606','Arrendamiento'),('612','Personas Fisicas con Actividades Empresariales y Profesionales'),
  ('616','Sin obligaciones fiscales'),('621','Incorporacion Fiscal'),('626','Regimen Simplificado de Confianza');

CREATE VIEW Conceptos AS
  SELECT 'F' AS Origen, d.Clv_Factura AS Clave, d.Renglon, d.Cantidad, d.NoIdentificacion, d.Descripcion, d.ValorUnitario,
    ROUND(d.Cantidad * d.ValorUnitario, 2) AS Importe, d.ClaveProdServ, d.TasaIva, d.TasaIeps, d.ClaveUnidad, d.Unidad FROM DetFacturas d
  UNION ALL
  SELECT 'N', d.Clv_Nota, d.Renglon, d.Cantidad, d.NoIdentificacion, d.Descripcion, d.ValorUnitario,
    ROUND(d.Cantidad * d.ValorUnitario, 2), d.ClaveProdServ, d.TasaIva, d.TasaIeps, d.ClaveUnidad, d.Unidad FROM DetNotas d;

DELIMITER //

-- UUID of the invoice linked to a bill/payment/note of the given type (cancelled links too when pTodos = 1).
CREATE FUNCTION UUIDDe(pClave BIGINT, pTipo CHAR(1), pTodos TINYINT) RETURNS VARCHAR(150) READS SQL DATA
BEGIN
  RETURN IFNULL((SELECT t.uuid FROM Rel_FacturasCFD r JOIN BrameLix.cfd_datos_timbre t ON t.id_cfd = r.Clv_FacturaCFD
    WHERE r.Clv_Factura = pClave AND r.Tipo = pTipo AND (r.Cancelada = 0 OR pTodos = 1) ORDER BY r.Fecha DESC LIMIT 1), '');
END //

-- Totals of a bill (pOrigen F) or note (N) from its lines.
CREATE PROCEDURE DameTotales(IN pOrigen CHAR(1), IN pClave BIGINT, OUT TotalConPuntos DECIMAL(19,4), OUT SubTotal DECIMAL(19,4),
  OUT TotalSinPuntos DECIMAL(19,4), OUT Descuento DECIMAL(19,4), OUT iva DECIMAL(19,4), OUT ieps DECIMAL(19,4), OUT TasaIva DECIMAL(19,4),
  OUT TasaIeps DECIMAL(19,4), OUT Fecha DATETIME, OUT TotalImpuestos DECIMAL(19,4))
BEGIN
  SELECT IFNULL(SUM(c.Importe),0), IFNULL(SUM(ROUND(c.Importe * c.TasaIva, 2)),0), IFNULL(SUM(ROUND(c.Importe * c.TasaIeps, 2)),0),
    IFNULL(MAX(c.TasaIva),0), IFNULL(MAX(c.TasaIeps),0)
    INTO SubTotal, iva, ieps, TasaIva, TasaIeps FROM Conceptos c WHERE c.Origen = pOrigen AND c.Clave = pClave;
  IF pOrigen = 'F' THEN
    SELECT f.Descuento, f.Fecha INTO Descuento, Fecha FROM Facturas f WHERE f.Clv_Factura = pClave;
  ELSE
    SELECT 0, n.Fecha INTO Descuento, Fecha FROM Notas n WHERE n.Clv_Nota = pClave;
  END IF;
  SET Descuento = IFNULL(Descuento, 0), TotalImpuestos = iva + ieps, TotalSinPuntos = SubTotal - Descuento + iva + ieps,
      TotalConPuntos = TotalSinPuntos;
END //

CREATE PROCEDURE DameFacDig_Parte_1(IN Clv_Factura BIGINT, OUT TotalConPuntos DECIMAL(19,4), OUT SubTotal DECIMAL(19,4),
  OUT TotalSinPuntos DECIMAL(19,4), OUT Descuento DECIMAL(19,4), OUT iva DECIMAL(19,4), OUT ieps DECIMAL(19,4), OUT TasaIva DECIMAL(19,4),
  OUT TasaIeps DECIMAL(19,4), OUT Fecha DATETIME, OUT TotalImpuestos DECIMAL(19,4))
  CALL DameTotales('F', Clv_Factura, TotalConPuntos, SubTotal, TotalSinPuntos, Descuento, iva, ieps, TasaIva, TasaIeps, Fecha, TotalImpuestos) //
CREATE PROCEDURE DameFacDig_Parte_1_Global(IN Clv_Factura BIGINT, OUT TotalConPuntos DECIMAL(19,4), OUT SubTotal DECIMAL(19,4),
  OUT TotalSinPuntos DECIMAL(19,4), OUT Descuento DECIMAL(19,4), OUT iva DECIMAL(19,4), OUT ieps DECIMAL(19,4), OUT TasaIva DECIMAL(19,4),
  OUT TasaIeps DECIMAL(19,4), OUT Fecha DATETIME, OUT TotalImpuestos DECIMAL(19,4))
  CALL DameTotales('F', Clv_Factura, TotalConPuntos, SubTotal, TotalSinPuntos, Descuento, iva, ieps, TasaIva, TasaIeps, Fecha, TotalImpuestos) //
CREATE PROCEDURE DameFacDig_Parte_1_Maestro2(IN Clv_FacturaMaestro BIGINT, OUT TotalConPuntos DECIMAL(19,4), OUT SubTotal DECIMAL(19,4),
  OUT TotalSinPuntos DECIMAL(19,4), OUT Descuento DECIMAL(19,4), OUT iva DECIMAL(19,4), OUT ieps DECIMAL(19,4), OUT TasaIva DECIMAL(19,4),
  OUT TasaIeps DECIMAL(19,4), OUT Fecha DATETIME, OUT TotalImpuestos DECIMAL(19,4))
  CALL DameTotales('F', Clv_FacturaMaestro, TotalConPuntos, SubTotal, TotalSinPuntos, Descuento, iva, ieps, TasaIva, TasaIeps, Fecha, TotalImpuestos) //
CREATE PROCEDURE DameFacDig_Parte_1Maestro(IN Clv_SessionMaestro BIGINT, OUT TotalConPuntos DECIMAL(19,4), OUT SubTotal DECIMAL(19,4),
  OUT TotalSinPuntos DECIMAL(19,4), OUT Descuento DECIMAL(19,4), OUT iva DECIMAL(19,4), OUT ieps DECIMAL(19,4), OUT TasaIva DECIMAL(19,4),
  OUT TasaIeps DECIMAL(19,4), OUT Fecha DATETIME, OUT TotalImpuestos DECIMAL(19,4))
  CALL DameTotales('F', Clv_SessionMaestro, TotalConPuntos, SubTotal, TotalSinPuntos, Descuento, iva, ieps, TasaIva, TasaIeps, Fecha, TotalImpuestos) //
CREATE PROCEDURE DameFacDig_Parte_1Nota(IN Clv_Nota BIGINT, OUT TotalConPuntos DECIMAL(19,4), OUT SubTotal DECIMAL(19,4),
  OUT TotalSinPuntos DECIMAL(19,4), OUT Descuento DECIMAL(19,4), OUT iva DECIMAL(19,4), OUT ieps DECIMAL(19,4), OUT TasaIva DECIMAL(19,4),
  OUT TasaIeps DECIMAL(19,4), OUT Fecha DATETIME, OUT TotalImpuestos DECIMAL(19,4))
  CALL DameTotales('N', Clv_Nota, TotalConPuntos, SubTotal, TotalSinPuntos, Descuento, iva, ieps, TasaIva, TasaIeps, Fecha, TotalImpuestos) //
CREATE PROCEDURE DameFacDig_Parte_1NotaMaestro(IN Clv_Nota BIGINT, OUT TotalConPuntos DECIMAL(19,4), OUT SubTotal DECIMAL(19,4),
  OUT TotalSinPuntos DECIMAL(19,4), OUT Descuento DECIMAL(19,4), OUT iva DECIMAL(19,4), OUT ieps DECIMAL(19,4), OUT TasaIva DECIMAL(19,4),
  OUT TasaIeps DECIMAL(19,4), OUT Fecha DATETIME, OUT TotalImpuestos DECIMAL(19,4))
  CALL DameTotales('N', Clv_Nota, TotalConPuntos, SubTotal, TotalSinPuntos, Descuento, iva, ieps, TasaIva, TasaIeps, Fecha, TotalImpuestos) //

-- Lines, one row per concept, read by ordinal: cantidad, numero_identificacion, descripcion, valor_unitario, importe, clave prod/serv,
-- tipo factor, tasa IVA, importe IVA, factor IEPS, tasa IEPS, importe IEPS, unidad, id unidad.
CREATE PROCEDURE DameConceptos(IN pOrigen CHAR(1), IN pClave BIGINT)
  SELECT c.Cantidad, c.NoIdentificacion, c.Descripcion, c.ValorUnitario, c.Importe, c.ClaveProdServ, 'Tasa' AS TipoFactor,
    c.TasaIva, ROUND(c.Importe * c.TasaIva, 2) AS ImporteIva, 'Tasa' AS FactorIeps, c.TasaIeps, ROUND(c.Importe * c.TasaIeps, 2) AS ImporteIeps,
    c.Unidad, c.ClaveUnidad FROM Conceptos c WHERE c.Origen = pOrigen AND c.Clave = pClave ORDER BY c.Renglon //
CREATE PROCEDURE DameFacDig_Parte_2(IN Clv_Factura BIGINT) CALL DameConceptos('F', Clv_Factura) //
CREATE PROCEDURE DameFacDig_Parte_2_Global(IN Clv_Factura BIGINT) CALL DameConceptos('F', Clv_Factura) //
CREATE PROCEDURE DameFacDig_Parte_2_Maestro2(IN Clv_FacturaMaestro BIGINT) CALL DameConceptos('F', Clv_FacturaMaestro) //
CREATE PROCEDURE DameFacDig_Parte_2Maestro(IN Clv_SessionMaestro BIGINT) CALL DameConceptos('F', Clv_SessionMaestro) //
CREATE PROCEDURE DameFacDig_Parte_2Nota(IN Clv_Nota BIGINT) CALL DameConceptos('N', Clv_Nota) //
CREATE PROCEDURE DameFacDig_Parte_2NotaMaestro(IN Clv_Nota BIGINT) CALL DameConceptos('N', Clv_Nota) //

-- Company (invoicing-database ids) that bills a bill; payments and notes bill through their bill.
CREATE PROCEDURE DameCompania(IN pClvFactura BIGINT, OUT ID_Compania_Mizart VARCHAR(50), OUT ID_Sucursal_Mizart VARCHAR(50))
  SELECT c.ID_Compania_Mizart, IFNULL(c.ID_Sucursal_Mizart, '0') INTO ID_Compania_Mizart, ID_Sucursal_Mizart
    FROM Facturas f JOIN Companias c ON c.Clv_Compania = f.Clv_Compania WHERE f.Clv_Factura = pClvFactura //
CREATE PROCEDURE Dime_Aque_Compania_Facturarle(IN Clv_Factura BIGINT, OUT ID_Compania_Mizart VARCHAR(50), OUT ID_Sucursal_Mizart VARCHAR(50))
  CALL DameCompania(Clv_Factura, ID_Compania_Mizart, ID_Sucursal_Mizart) //
CREATE PROCEDURE Dime_Aque_Compania_FacturarleGlobal(IN Clv_Facturaglobal BIGINT, OUT ID_Compania_Mizart VARCHAR(50), OUT ID_Sucursal_Mizart VARCHAR(50))
  CALL DameCompania(Clv_Facturaglobal, ID_Compania_Mizart, ID_Sucursal_Mizart) //
CREATE PROCEDURE Dime_Aque_Compania_FacturarleMaestro(IN Clv_FacturaMaestro BIGINT, OUT ID_Compania_Mizart VARCHAR(50),
  OUT ID_Sucursal_Mizart VARCHAR(50), IN Clv_SessionMaestro BIGINT)
  CALL DameCompania(IFNULL(Clv_FacturaMaestro, Clv_SessionMaestro), ID_Compania_Mizart, ID_Sucursal_Mizart) //
CREATE PROCEDURE Dime_Aque_Compania_FacturarlePago(IN Clv_Pago BIGINT, OUT ID_Compania_Mizart VARCHAR(50), OUT ID_Sucursal_Mizart VARCHAR(50))
  CALL DameCompania((SELECT p.Clv_Factura FROM Pagos p WHERE p.Clv_Pago = Clv_Pago), ID_Compania_Mizart, ID_Sucursal_Mizart) //
CREATE PROCEDURE Dime_Aque_Compania_FacturarleNOTA(IN Clv_NOTA BIGINT, OUT ID_Compania_Mizart VARCHAR(50), OUT ID_Sucursal_Mizart VARCHAR(50))
  CALL DameCompania((SELECT n.Clv_Factura FROM Notas n WHERE n.Clv_Nota = Clv_NOTA), ID_Compania_Mizart, ID_Sucursal_Mizart) //
CREATE PROCEDURE Dime_Aque_Compania_FacturarleNOTAMaestro(IN Clv_NOTA BIGINT, OUT ID_Compania_Mizart VARCHAR(50), OUT ID_Sucursal_Mizart VARCHAR(50))
  CALL DameCompania((SELECT n.Clv_Factura FROM Notas n WHERE n.Clv_Nota = Clv_NOTA), ID_Compania_Mizart, ID_Sucursal_Mizart) //

-- Receptor: the customer's fiscal-data id (an asociado of the invoicing database), 0 when the customer has none.
CREATE FUNCTION IdentDe(pClvFactura BIGINT) RETURNS INT READS SQL DATA
  RETURN IFNULL((SELECT d.id_asociado FROM Facturas f JOIN DatosFiscales d ON d.Contrato = f.Contrato WHERE f.Clv_Factura = pClvFactura), 0) //
CREATE PROCEDURE BusFacFiscal(IN Clv_Factura BIGINT, OUT ident INT) SET ident = IdentDe(Clv_Factura) //
CREATE PROCEDURE BusFacFiscalMaestro(IN Clv_FacturaMaestro BIGINT, OUT ident INT, IN Clv_SessionMaestro BIGINT)
  SET ident = IdentDe(IFNULL(Clv_FacturaMaestro, Clv_SessionMaestro)) //
CREATE PROCEDURE BusFacFiscalPago(IN Clv_Pago BIGINT, OUT ident INT)
  SET ident = IdentDe((SELECT p.Clv_Factura FROM Pagos p WHERE p.Clv_Pago = Clv_Pago)) //
CREATE PROCEDURE BusFacFiscalNota(IN CLV_NOTA BIGINT, OUT ident INT)
  SET ident = IdentDe((SELECT n.Clv_Factura FROM Notas n WHERE n.Clv_Nota = CLV_NOTA)) //
CREATE PROCEDURE BusFacFiscalMaestroNota(IN CLV_NOTA BIGINT, OUT ident INT)
  SET ident = IdentDe((SELECT n.Clv_Factura FROM Notas n WHERE n.Clv_Nota = CLV_NOTA)) //
CREATE PROCEDURE BusFacFiscalGlobal(IN IdFactura BIGINT)
  SELECT d.id_asociado FROM Facturas f JOIN DatosFiscales d ON d.Contrato = f.Contrato WHERE f.Clv_Factura = IdFactura //

-- Header data of a bill: payment form/method, voucher type, place of issue, regime, currency, version, use, date.
CREATE PROCEDURE DameDatos(IN pClvFactura BIGINT, IN pCompania BIGINT, OUT FORMADEPAGO VARCHAR(250), OUT CONDICIONESDEPAGO VARCHAR(250),
  OUT MOTIVODESCUENTO VARCHAR(250), OUT METODODEPAGO VARCHAR(250), OUT TIPODECOMPROBANTE VARCHAR(250), OUT PAGOENPARCIALIDADES VARCHAR(250),
  OUT LUGAREXPEDICION VARCHAR(250), OUT REGIMEN VARCHAR(400), OUT MONEDA VARCHAR(15), OUT VERSON VARCHAR(15), OUT numCtaPago VARCHAR(4),
  OUT TIPOFACTOR VARCHAR(15), OUT USOCFD VARCHAR(15), OUT FECHAFACTURA VARCHAR(20), OUT TIPOCAMBIO VARCHAR(25))
  SELECT f.FormaPago, f.Condiciones, IF(f.Descuento > 0, 'Descuento', ''), f.MetodoPago, 'I', '0', c.CodigoPostal, c.Regimen, f.Moneda,
      '4.0', '', 'Tasa', IFNULL(d.UsoCFDI, 'S01'), DATE_FORMAT(f.Fecha, '%Y-%m-%dT%H:%i:%s'),
      TRIM(TRAILING '.' FROM TRIM(TRAILING '0' FROM CAST(f.TipoCambio AS CHAR)))
    INTO FORMADEPAGO, CONDICIONESDEPAGO, MOTIVODESCUENTO, METODODEPAGO, TIPODECOMPROBANTE, PAGOENPARCIALIDADES, LUGAREXPEDICION, REGIMEN,
      MONEDA, VERSON, numCtaPago, TIPOFACTOR, USOCFD, FECHAFACTURA, TIPOCAMBIO
    FROM Facturas f JOIN Companias c ON c.Clv_Compania = f.Clv_Compania LEFT JOIN DatosFiscales d ON d.Contrato = f.Contrato
    WHERE f.Clv_Factura = pClvFactura AND c.ID_Compania_Mizart = CAST(pCompania AS CHAR) //
CREATE PROCEDURE Usp_Ed_DameDatosFacDig(IN CLV_FACTURA BIGINT, IN IDCOMPANIA INT, OUT FORMADEPAGO VARCHAR(250), OUT CONDICIONESDEPAGO VARCHAR(250),
  OUT MOTIVODESCUENTO VARCHAR(250), OUT METODODEPAGO VARCHAR(250), OUT TIPODECOMPROBANTE VARCHAR(250), OUT PAGOENPARCIALIDADES VARCHAR(250),
  OUT LUGAREXPEDICION VARCHAR(250), OUT REGIMEN VARCHAR(400), OUT MONEDA VARCHAR(15), OUT VERSON VARCHAR(15), OUT numCtaPago VARCHAR(4),
  OUT TIPOFACTOR VARCHAR(15), OUT USOCFD VARCHAR(15), OUT FECHAFACTURA VARCHAR(20), OUT TIPOCAMBIO VARCHAR(25), OUT UUIDSustitucion VARCHAR(150))
BEGIN
  CALL DameDatos(CLV_FACTURA, IDCOMPANIA, FORMADEPAGO, CONDICIONESDEPAGO, MOTIVODESCUENTO, METODODEPAGO, TIPODECOMPROBANTE,
    PAGOENPARCIALIDADES, LUGAREXPEDICION, REGIMEN, MONEDA, VERSON, numCtaPago, TIPOFACTOR, USOCFD, FECHAFACTURA, TIPOCAMBIO);
  SET UUIDSustitucion = IFNULL((SELECT UUIDDe(f.Clv_FacturaSustituida, f.Tipo, 1) FROM Facturas f WHERE f.Clv_Factura = CLV_FACTURA), '');
END //
CREATE PROCEDURE Usp_Ed_DameDatosFacDigGlobal(IN CLV_FACTURA BIGINT, IN IDCOMPANIA INT, OUT FORMADEPAGO VARCHAR(250), OUT CONDICIONESDEPAGO VARCHAR(250),
  OUT MOTIVODESCUENTO VARCHAR(250), OUT METODODEPAGO VARCHAR(250), OUT TIPODECOMPROBANTE VARCHAR(250), OUT PAGOENPARCIALIDADES VARCHAR(250),
  OUT LUGAREXPEDICION VARCHAR(250), OUT REGIMEN VARCHAR(400), OUT MONEDA VARCHAR(15), OUT VERSON VARCHAR(15), OUT numCtaPago VARCHAR(4),
  OUT TIPOFACTOR VARCHAR(15), OUT USOCFD VARCHAR(15), OUT FECHAFACTURA VARCHAR(20), OUT TIPOCAMBIO VARCHAR(25), OUT OBSERVACION VARCHAR(250),
  OUT Periodicidad VARCHAR(2), OUT Meses VARCHAR(2), OUT Anio VARCHAR(4), OUT UUIDSustitucion VARCHAR(150))
BEGIN
  CALL DameDatos(CLV_FACTURA, IDCOMPANIA, FORMADEPAGO, CONDICIONESDEPAGO, MOTIVODESCUENTO, METODODEPAGO, TIPODECOMPROBANTE,
    PAGOENPARCIALIDADES, LUGAREXPEDICION, REGIMEN, MONEDA, VERSON, numCtaPago, TIPOFACTOR, USOCFD, FECHAFACTURA, TIPOCAMBIO);
  SELECT f.Observacion, f.Periodicidad, f.Meses, f.Anio, IFNULL(UUIDDe(f.Clv_FacturaSustituida, f.Tipo, 1), '')
    INTO OBSERVACION, Periodicidad, Meses, Anio, UUIDSustitucion FROM Facturas f WHERE f.Clv_Factura = CLV_FACTURA;
END //
-- Called three ways: by CLV_FACTURA (+ UUIDSustitucion), by CLV_FACTURA with the re-invoiced master bill (+ UUIDREFACTURACION, the
-- UUID of that bill's invoice, cancelled or not), and by Clv_SessionMaestro.
CREATE PROCEDURE Usp_Ed_DameDatosFacDigMaestro(IN CLV_FACTURA BIGINT, IN IDCOMPANIA INT, OUT FORMADEPAGO VARCHAR(250), OUT CONDICIONESDEPAGO VARCHAR(250),
  OUT MOTIVODESCUENTO VARCHAR(250), OUT METODODEPAGO VARCHAR(250), OUT TIPODECOMPROBANTE VARCHAR(250), OUT PAGOENPARCIALIDADES VARCHAR(250),
  OUT LUGAREXPEDICION VARCHAR(250), OUT REGIMEN VARCHAR(400), OUT MONEDA VARCHAR(15), OUT VERSON VARCHAR(15), OUT numCtaPago VARCHAR(4),
  OUT TIPOFACTOR VARCHAR(15), OUT USOCFD VARCHAR(15), OUT FECHAFACTURA VARCHAR(20), OUT TIPOCAMBIO VARCHAR(25), OUT UUIDSustitucion VARCHAR(150),
  IN Clv_FacturaMaestroRefacturacion BIGINT, OUT UUIDREFACTURACION VARCHAR(150), IN Clv_SessionMaestro BIGINT)
BEGIN
  DECLARE vClave BIGINT DEFAULT IFNULL(CLV_FACTURA, Clv_SessionMaestro);
  CALL DameDatos(vClave, IDCOMPANIA, FORMADEPAGO, CONDICIONESDEPAGO, MOTIVODESCUENTO, METODODEPAGO, TIPODECOMPROBANTE,
    PAGOENPARCIALIDADES, LUGAREXPEDICION, REGIMEN, MONEDA, VERSON, numCtaPago, TIPOFACTOR, USOCFD, FECHAFACTURA, TIPOCAMBIO);
  SET UUIDSustitucion = IFNULL((SELECT UUIDDe(f.Clv_FacturaSustituida, 'M', 1) FROM Facturas f WHERE f.Clv_Factura = vClave), ''),
      UUIDREFACTURACION = IF(Clv_FacturaMaestroRefacturacion IS NULL, '', UUIDDe(Clv_FacturaMaestroRefacturacion, 'M', 1));
END //
-- Payment receipt: the payment, the paid bill's invoice (id_cfd, UUID, series, folio) and its balances.
CREATE PROCEDURE Usp_Ed_DameDatosFacDigPago(IN Clv_Pago BIGINT, IN IDCOMPANIA BIGINT, OUT FORMADEPAGO VARCHAR(250), OUT CONDICIONESDEPAGO VARCHAR(250),
  OUT MOTIVODESCUENTO VARCHAR(250), OUT METODODEPAGO VARCHAR(250), OUT TIPODECOMPROBANTE VARCHAR(250), OUT PAGOENPARCIALIDADES VARCHAR(250),
  OUT LUGAREXPEDICION VARCHAR(250), OUT REGIMEN VARCHAR(400), OUT MONEDA VARCHAR(15), OUT VERSON VARCHAR(15), OUT numCtaPago VARCHAR(4),
  OUT TIPOFACTOR VARCHAR(15), OUT USOCFD VARCHAR(15), OUT FECHAFACTURA VARCHAR(20), OUT TIPOCAMBIO DECIMAL(19,4), OUT SERIE VARCHAR(5),
  OUT FOLIO BIGINT, OUT NUMPARCIALIDAD INT, OUT SALDOANTERIOR DECIMAL(19,4), OUT SALDONUEVO DECIMAL(19,4), OUT MONTOPAGO DECIMAL(19,4),
  OUT MONTOORIGINAL DECIMAL(19,4), OUT UUIDRel VARCHAR(150), OUT ID_CFD BIGINT, OUT FechaPago DATETIME)
BEGIN
  DECLARE vFactura BIGINT; DECLARE vTipo CHAR(1); DECLARE vTc VARCHAR(25); DECLARE vTotal, vPrevios, vFactor DECIMAL(19,4);
  DECLARE a1, a2, a3 DECIMAL(19,4); DECLARE a4 DATETIME;
  SELECT p.Clv_Factura, p.FormaPago, p.Monto, p.Fecha, f.Tipo, IF(p.Moneda = f.Moneda, 1, f.TipoCambio)
    INTO vFactura, FORMADEPAGO, MONTOPAGO, FechaPago, vTipo, vFactor FROM Pagos p JOIN Facturas f ON f.Clv_Factura = p.Clv_Factura WHERE p.Clv_Pago = Clv_Pago;
  CALL DameDatos(vFactura, IDCOMPANIA, @x, CONDICIONESDEPAGO, MOTIVODESCUENTO, METODODEPAGO, TIPODECOMPROBANTE,
    PAGOENPARCIALIDADES, LUGAREXPEDICION, REGIMEN, MONEDA, VERSON, numCtaPago, TIPOFACTOR, USOCFD, FECHAFACTURA, vTc);
  CALL DameTotales('F', vFactura, a1, a2, vTotal, a3, a3, a3, a3, a3, a4, a3);
  -- Balances in the bill's currency; earlier payments of the same bill count first.
  SELECT IFNULL(SUM(ROUND(p.Monto / vFactor, 2)), 0), COUNT(*) + 1 INTO vPrevios, NUMPARCIALIDAD FROM Pagos p
    WHERE p.Clv_Factura = vFactura AND (p.Fecha < FechaPago OR (p.Fecha = FechaPago AND p.Clv_Pago < Clv_Pago));
  SELECT r.Clv_FacturaCFD INTO ID_CFD FROM Rel_FacturasCFD r WHERE r.Clv_Factura = vFactura AND r.Tipo = vTipo AND r.Cancelada = 0 LIMIT 1;
  SELECT c.serie, c.folio INTO SERIE, FOLIO FROM BrameLix.cfd c WHERE c.id_cfd = ID_CFD;
  SELECT p.Moneda INTO MONEDA FROM Pagos p WHERE p.Clv_Pago = Clv_Pago;
  SET TIPODECOMPROBANTE = 'P', USOCFD = 'CP01', METODODEPAGO = '', TIPOCAMBIO = CAST(vTc AS DECIMAL(19,4)), MONTOORIGINAL = ROUND(MONTOPAGO / vFactor, 2),
      SALDOANTERIOR = vTotal - vPrevios, SALDONUEVO = vTotal - vPrevios - MONTOORIGINAL, UUIDRel = UUIDDe(vFactura, vTipo, 0),
      ID_CFD = IFNULL(ID_CFD, 0), SERIE = IFNULL(SERIE, ''), FOLIO = IFNULL(FOLIO, 0);
END //
-- Credit notes: the bill's header data as an egress voucher related to the bill's invoice (UUIDRel).
CREATE PROCEDURE Usp_Ed_DameDatosFacDigNota(IN CLV_NOTA BIGINT, IN IDCOMPANIA INT, OUT FORMADEPAGO VARCHAR(250), OUT CONDICIONESDEPAGO VARCHAR(250),
  OUT MOTIVODESCUENTO VARCHAR(250), OUT METODODEPAGO VARCHAR(250), OUT TIPODECOMPROBANTE VARCHAR(250), OUT PAGOENPARCIALIDADES VARCHAR(250),
  OUT LUGAREXPEDICION VARCHAR(250), OUT REGIMEN VARCHAR(400), OUT MONEDA VARCHAR(15), OUT VERSON VARCHAR(15), OUT numCtaPago VARCHAR(4),
  OUT TipoFactor VARCHAR(15), OUT USOCFD VARCHAR(15), OUT FECHAFACTURA VARCHAR(20), OUT TIPOCAMBIO VARCHAR(25), OUT UUIDRel VARCHAR(150),
  OUT Periodicidad VARCHAR(2), OUT Meses VARCHAR(2), OUT Anio VARCHAR(4))
BEGIN
  DECLARE vFactura BIGINT; DECLARE vTipo CHAR(1); DECLARE vForma VARCHAR(3);
  SELECT n.Clv_Factura, n.FormaPago, f.Tipo, f.Periodicidad, f.Meses, f.Anio INTO vFactura, vForma, vTipo, Periodicidad, Meses, Anio
    FROM Notas n JOIN Facturas f ON f.Clv_Factura = n.Clv_Factura WHERE n.Clv_Nota = CLV_NOTA;
  CALL DameDatos(vFactura, IDCOMPANIA, FORMADEPAGO, CONDICIONESDEPAGO, MOTIVODESCUENTO, METODODEPAGO, TIPODECOMPROBANTE,
    PAGOENPARCIALIDADES, LUGAREXPEDICION, REGIMEN, MONEDA, VERSON, numCtaPago, TipoFactor, USOCFD, FECHAFACTURA, TIPOCAMBIO);
  SET FORMADEPAGO = vForma, TIPODECOMPROBANTE = 'E', USOCFD = 'G02', UUIDRel = UUIDDe(vFactura, vTipo, 0),
      FECHAFACTURA = (SELECT DATE_FORMAT(n.Fecha, '%Y-%m-%dT%H:%i:%s') FROM Notas n WHERE n.Clv_Nota = CLV_NOTA);
END //
CREATE PROCEDURE Usp_Ed_DameDatosFacDigNotaMaestro(IN CLV_NOTA BIGINT, IN IDCOMPANIA INT, OUT FORMADEPAGO VARCHAR(250), OUT CONDICIONESDEPAGO VARCHAR(250),
  OUT MOTIVODESCUENTO VARCHAR(250), OUT METODODEPAGO VARCHAR(250), OUT TIPODECOMPROBANTE VARCHAR(250), OUT PAGOENPARCIALIDADES VARCHAR(250),
  OUT LUGAREXPEDICION VARCHAR(250), OUT REGIMEN VARCHAR(400), OUT MONEDA VARCHAR(15), OUT VERSON VARCHAR(15), OUT numCtaPago VARCHAR(4),
  OUT TIPOFACTOR VARCHAR(15), OUT USOCFD VARCHAR(15), OUT FECHAFACTURA VARCHAR(20), OUT TIPOCAMBIO VARCHAR(25), OUT UUIDRel VARCHAR(150))
  CALL Usp_Ed_DameDatosFacDigNota(CLV_NOTA, IDCOMPANIA, FORMADEPAGO, CONDICIONESDEPAGO, MOTIVODESCUENTO, METODODEPAGO, TIPODECOMPROBANTE,
    PAGOENPARCIALIDADES, LUGAREXPEDICION, REGIMEN, MONEDA, VERSON, numCtaPago, TIPOFACTOR, USOCFD, FECHAFACTURA, TIPOCAMBIO, UUIDRel, @p, @m, @a) //

-- Links, failures, regime descriptions, server date, PDF.
CREATE PROCEDURE SP_DIMESIEXISTEFACTURADIGITAL(IN Clv_Factura BIGINT, IN TipoFact VARCHAR(10), OUT Clv_FacturaCFD BIGINT)
  SET Clv_FacturaCFD = IFNULL((SELECT MAX(r.Clv_FacturaCFD) FROM Rel_FacturasCFD r
    WHERE r.Clv_Factura = Clv_Factura AND r.Tipo = TipoFact AND r.Cancelada = 0), 0) //
CREATE PROCEDURE UPS_Inserta_Rel_FacturasCFD(IN Clv_Factura BIGINT, IN Clv_FacturaCFD BIGINT, IN Serie VARCHAR(5), IN tipo VARCHAR(1))
  REPLACE INTO Rel_FacturasCFD (Clv_Factura, Tipo, Clv_FacturaCFD, Serie, Fecha) VALUES (Clv_Factura, tipo, Clv_FacturaCFD, Serie, NOW()) //
CREATE PROCEDURE Inserta_Tbl_FacturasNoGeneradas(IN Clv_Factura BIGINT, IN TipoFact VARCHAR(10), IN Obs VARCHAR(8000))
  INSERT INTO Tbl_FacturasNoGeneradas (Clv_Factura, TipoFact, Obs, Fecha) VALUES (Clv_Factura, TipoFact, Obs, NOW()) //
CREATE PROCEDURE Sp_DescripcionRegimen(IN Id_Regimenfiscal VARCHAR(50), OUT Descripcion VARCHAR(250))
  SET Descripcion = IFNULL((SELECT r.Descripcion FROM RegimenesFiscales r WHERE r.Id_Regimenfiscal = Id_Regimenfiscal), '') //
CREATE PROCEDURE DAMEFECHADELSERVIDORFACTURADIGITAL(OUT FECHA DATETIME) SET FECHA = NOW() //
CREATE PROCEDURE ObtienePDFFacturaFiscal(IN Clv_FacturaCFD BIGINT)
  SELECT a.archivo_PDF FROM BrameLix.CFD_archivos a WHERE a.id_cfd = Clv_FacturaCFD AND a.archivo_PDF IS NOT NULL //

-- Host side of a re-invoice (softv.BRL stand-in): cancel the replaced master bill and its invoice link.
CREATE PROCEDURE CANCELA_FACTURASMAESTRA_PRINCIPAL(IN ClvFacturaMaestro BIGINT)
  UPDATE Facturas f SET f.Cancelada = 1 WHERE f.Clv_Factura = ClvFacturaMaestro AND f.Tipo = 'M' //
CREATE PROCEDURE Cancela_Rel_FacturasCFD(IN Clv_Factura BIGINT, IN Tipo VARCHAR(1), IN Motivo VARCHAR(250), OUT Clv_FacturaCFD BIGINT)
BEGIN
  SET Clv_FacturaCFD = IFNULL((SELECT MAX(r.Clv_FacturaCFD) FROM Rel_FacturasCFD r WHERE r.Clv_Factura = Clv_Factura AND r.Tipo = Tipo AND r.Cancelada = 0), 0);
  UPDATE Rel_FacturasCFD r SET r.Cancelada = 1, r.Motivo = Motivo WHERE r.Clv_Factura = Clv_Factura AND r.Tipo = Tipo AND r.Clv_FacturaCFD = Clv_FacturaCFD;
END //
DELIMITER ;
