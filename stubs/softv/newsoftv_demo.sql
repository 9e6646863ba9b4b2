-- Demo bills of the billing stand-in (NEWSOFTV), used by scripts/start.sh and ZenviRoTests. Companies and fiscal data point at
-- rows of the invoicing database (BrameLix) added by newsoftv_demo_bramelix.sql; links (Rel_FacturasCFD) point at its stamped test invoices.
INSERT INTO Companias VALUES (1, 'Cable del Norte', '1', '0', '64000', '601');
-- Contrato 100: customer with fiscal data (asociado 2); 300: general public (asociado 1); 200: no fiscal data.
INSERT INTO DatosFiscales VALUES (100, 2, 'CACX7605101P8', 'Xochitl Casas Chavez', 'G03'), (300, 1, 'XAXX010101000', 'Publico en general', 'S01');
-- 1 bill, 2 bill without fiscal data, 3 global bill, 4 master bill, 5 and 9 stamped master bills, 6 stamped bill, 7 stamped bill in USD.
INSERT INTO Facturas (Clv_Factura, Tipo, Contrato, Clv_Compania, Fecha, Periodicidad, Meses, Anio, Moneda, TipoCambio) VALUES
  (1, 'N', 100, 1, '2026-12-01 09:00:00', '', '', '', 'MXN', 1), (2, 'N', 200, 1, '2026-12-01 09:10:00', '', '', '', 'MXN', 1),
  (3, 'G', 300, 1, '2026-12-01 09:20:00', '04', '12', '2026', 'MXN', 1), (4, 'M', 100, 1, '2026-12-01 09:30:00', '', '', '', 'MXN', 1),
  (5, 'M', 100, 1, '2026-11-01 09:30:00', '', '', '', 'MXN', 1), (6, 'N', 100, 1, '2026-11-01 10:00:00', '', '', '', 'MXN', 1),
  (7, 'N', 100, 1, '2026-11-03 10:00:00', '', '', '', 'USD', 17.25), (9, 'M', 100, 1, '2026-11-02 09:30:00', '', '', '', 'MXN', 1);
INSERT INTO DetFacturas (Clv_Factura, Renglon, Cantidad, NoIdentificacion, Descripcion, ValorUnitario, ClaveProdServ, ClaveUnidad, Unidad, TasaIva, TasaIeps)
  SELECT f.Clv_Factura, 1, 1, 'TV-BAS', 'Television basica mensual', 350, '81112101', 'E48', 'Servicio', 0.16, 0 FROM Facturas f
  UNION ALL SELECT f.Clv_Factura, 2, 2, 'INT-50', 'Internet 50 Mb mensual', 200, '81112101', 'E48', 'Servicio', 0.16, 0.03 FROM Facturas f;
-- Pago 1: pesos on the dollar bill 7; pago 2: stamped payment on bill 6.
INSERT INTO Pagos VALUES (1, 7, '2026-11-10 12:00:00', 5000, '03', 'MXN'), (2, 6, '2026-11-05 12:00:00', 300, '03', 'MXN');
-- Nota 1: credit note on bill 6; notas 2 (stamped) and 3: credit notes on master bill 5.
INSERT INTO Notas VALUES (1, 'O', 6, '2026-12-02 11:00:00', '15'), (2, 'T', 5, '2026-11-20 11:00:00', '15'), (3, 'T', 5, '2026-12-03 11:00:00', '15');
INSERT INTO DetNotas (Clv_Nota, Renglon, Cantidad, NoIdentificacion, Descripcion, ValorUnitario, ClaveProdServ, ClaveUnidad, Unidad)
  VALUES (1, 1, 1, 'BON', 'Bonificacion por falla en el servicio', 100, '84111506', 'ACT', 'Actividad'),
         (2, 1, 1, 'BON', 'Bonificacion por falla en el servicio', 100, '84111506', 'ACT', 'Actividad'),
         (3, 1, 1, 'BON', 'Bonificacion por cambio de domicilio', 80, '84111506', 'ACT', 'Actividad');
-- Stamped test invoices in BrameLix: 1 bill 6, 2 credit note 2, 3 payment 2, 4 master bill 5, 5 master bill 9, 6 bill 7.
INSERT INTO Rel_FacturasCFD (Clv_Factura, Tipo, Clv_FacturaCFD, Serie, Fecha) VALUES
  (6, 'N', 1, 'A', '2026-11-01 10:05:00'), (2, 'T', 2, 'A', '2026-11-20 11:05:00'), (2, 'P', 3, 'A', '2026-11-05 12:05:00'),
  (5, 'M', 4, 'A', '2026-11-01 09:35:00'), (9, 'M', 5, 'A', '2026-11-02 09:35:00'), (7, 'N', 6, 'A', '2026-11-03 10:05:00');
