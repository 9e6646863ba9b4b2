-- Invoicing-database (BrameLix) side of the demo bills: the company that bills them (its CER and KEY, password 12345678a, made
-- once as test data; the KEY opens, but the seal stops at the Chilkat licence), its customers, currencies, the invoice layout,
-- and stamped test invoices behind the licence with their XML and a one-page PDF: 1 bill 6, 2 credit note 2, 3 payment 2,
-- 4 master bill 5, 5 master bill 9, 6 bill 7 in dollars.
INSERT INTO BrameLix.companias (id_compania, clave_compania, razon_social, rfc, calle, numero_exterior, colonia, municipio, estado, pais,
  codigo_postal, serie, numero_certificado, password_KEY, cuerpo_email_envio_facturas, id_usr, f_r, f_m) VALUES
  (1, 'CDN', 'CABLE DEL NORTE', 'CNO010101AB1', 'Hidalgo', '100', 'Centro', 'Monterrey', 'Nuevo Leon', 'Mexico', '64000', 'A',
   '30001000000400002434', '12345678a', 'Le enviamos su comprobante fiscal.', 1, NOW(3), NOW(3));
INSERT INTO BrameLix.companias_archivos (id_compania, archivo_KEY, archivo_CER, archivo_formato_factura_Rdlc, id_usr, f_r, f_m) VALUES (1,
  X'308204ea301c060a2a864886f70d010c0103300e04087e5f8a35e3b2b93e02020800048204c8b740e1cf9d212c0d9a69109a6cb223b840071a6888ed88127f5cbb667130858704ecc6e3858a46ae273516cc9eb45fa58649795b777bd62d8e2cb41234009ce741cc94689af694b3b2727cb3156782bbadc6bc373579e2f8d7ebe25c1debbdecb346c9d7978a2561e351fba01678cbe886961be3b57f09f4e7451ba5d9ea4d6441bfdc2dda58551f21c3f1c3e20f26a39e92a0c6a4bb2dc28ced632f7380a6f4fb54f98886469ca0b2a85c9440f9630f0646ec98bbaf6ed36fe56470a5c6966de1774f23a2d0efdacd871057f617db426dbbdf8750f6b57f4469c992fe8aa65a85f48e8c587962424a05b35741b15b90e2b345eda5fc22aa73b0b471fbc287c53f7c46a7aa7cd73432291765dec43732961ed909191d544f710d9017d58042d338a92af716a2b4decc3d43435b80481ca37cf8935f49bec30bb39e2e14aa33278034920323a965868a69afe5a55c8bca0359de2d4e4cb4dcfd4a5c59fcf1e090ad45c3128a5a3c5c22c88d024b4e53f5357cb3d9066399c52e1cae2483a44e2dae9973522930d90307bceaf82895bbed2a5b291147e8bac631367d3d7745797c52962993ee5107138a6c096c8b23dd22a94e63780870afec2c81299b8dd708aa03bf7a387736a80ced0437188c7d8592dc5e27602b41904fcbbd1664c367f549602a7e1d76280b42626d9651ee973eb6e6fb07726c4f74005438a778256f5f3cd9ef59705134bdc15f0a394c95e10a8b3c0d5864ec23bed0bd5dbc72124f8903e09b04da9f0baa7c7f5a5d591c8d20c38c7212409a1f574502af6c8536182c0fd5e02f87e1a6c603a5ba9308af2eea9a66027c032079cabb126e1c7659ca1264cfeb999526e56ca28a6878083e0589abd85b75aa1926cf890d66f788e0e1b186ef21052dcfcbbaea485b5dc1c07606e29eb27bcead5f40b2dd4e56666689b6f201c14b6b6c7e8607e911e203d4f66b67a0d96fa125edcb85e1ae4d6c9d39544efd8ab8e9a6f7df0525b76008396f2254645778ce1674b191e687a86aa9603e657bcb0e577cce85a1163a013ffdaf625efe5b6377a72b227a1049ffbd8b6f9384f848463582c84a6c7ab9d9042a85f7ee66754f1c024935ec1de337c3f2a46bda1d770768cd78a7c8e576e160edae8b09b4649d71d180dbb017ab607fc56fcbf8ef08d649aa3a7f8ad003e02d6f6cdf9a3633760dc60734dce4f98b76df60496c83b6e87f7e21c2729c5abee9dcb82a5fcdaaba752106639fba97c33981d74edb620dbd374e1bc0d7c9591612e93b3731400fc8de56d3fe9dc6e1feb306f6637eb1e6afb0c7a9ff1fac979e37785320e84bfd882e6525bedc32e5df9931457f3d3c8d53219ef66f3c50e5a8e268c74c20349073a7b0f62c8fe9c53771b00038bc4d054cf3e1ae3e1d95b575b72f354c9152d1a357777fdabf6598451afd651f23680382df9caddf50e44dd37f3b7aceb7e4c2c33e4409f57e0a0d3f68e62b39d02ede1fe37e99ac905fdce03b36d0707e08819666fb36d081b637867dbd3557f9cae455f6e4a40b86ff58ecd9d8b6c7ba910771e33d6c4526002a4a4e2ce9af6faa4a6e76bd1a55ccf4e35539982bbf1feddc5a1a2383c1fcc6451a312ab69b07b59a60245ec8aedd0554c94e350dd7ca73d7a26c7688727206ce6d5d21c24f5e0fa3c70d501cfec93e5c48ac2d84397638184649a5ff888731143669512a105380fc99d8098c9118',
  X'308203553082023da00302010202143330303031303030303030343030303032343334300d06092a864886f70d01010b0500303a3121301f06035504030c184341424c452044454c204e4f52544520534120444520435631153013060355042d0c0c434e4f303130313031335834301e170d3236313231333130353535395a170d3336313231303130353535395a303a3121301f06035504030c184341424c452044454c204e4f52544520534120444520435631153013060355042d0c0c434e4f30313031303133583430820122300d06092a864886f70d01010105000382010f003082010a02820101009d43c599ee861e743a2d8c3d553a39a3d20ab676d839e5a37168db0ae1b0112303b76d0dcbd2123247da6edba3b929d0a92344e0ef7d46512755eb18bee1f7d5eb0054c5acde61b1e72158f9b9560f5fa4bac9edeb513d2076ec891daaaa4051828674f50d8722ee8f6030f632ec43636d3a6299e9a522058d3b15d2f7fab220b30cdf063f6c06680aebea5f6742fe0018cd6268373faf2dcb2268b7bc58ebb648deb5b6aadecb0b7d0682925d3d7cad7295896ba406595b016c5a042e7b7748543d73c9c7226b00a2dbd697897e1d0d0ad09a4b2d97dfd157dfdcdcdd6c2269625ac44b0fd612320d7b957bbc2c62809c2b4b5fc50b8ab8c672d10b85a3cd890203010001a3533051301d0603551d0e04160414951eced7f0ce33a1900ad2bbf28ad9f2f80cca4d301f0603551d23041830168014951eced7f0ce33a1900ad2bbf28ad9f2f80cca4d300f0603551d130101ff040530030101ff300d06092a864886f70d01010b050003820101001cd728d71d2f567a9a2c464db39db9c453349690cf99be75f158ba4f28ee19996a27138df7cb1b66dc07c21780e757199e6043373d0514737df8052d130b37c9679f48d4141ceade2afd3ecd957a6db13bfe5c72e09f9679f80080632471860a172db2faa798331fa28bdffdf6d518cbd4fe4aeff4169aafde9dcefc0c09050e4cb45ca0ebb57a9befa4be416c80576c873e9c5977ef9af00d60038f6732ad2ba023e0c714f74375db59230effa761179187c2c60b698a8e3cfe9e196d67f1255adc7e02480b2568037a385b9bd1cdf25d1bad11a1102469e15e53cb97b71adc89030157bafb54d98e1a814ea7f5bd050f51ab26a53d64f3ec9228e9e6077e73',
  '<Report><DataSets><DataSet Name="BrameLixi_cfd"><Fields><Field Name="serie"><DataField>serie</DataField></Field><Field Name="folio"><DataField>folio</DataField></Field><Field Name="total"><DataField>total</DataField></Field></Fields></DataSet><DataSet Name="BrameLixi_cfd_conceptos"><Fields><Field Name="descripcion"><DataField>descripcion</DataField></Field><Field Name="importe"><DataField>importe</DataField></Field></Fields></DataSet></DataSets></Report>',
  1, NOW(3), NOW(3));
INSERT INTO BrameLix.regimenes_fiscales (id_regimen, id_compania, regimen, es_regimen_base, id_usr, f_r, f_m) VALUES (1, 1, '601', 1, 1, NOW(3), NOW(3));
INSERT INTO BrameLix.monedas (id_moneda, codigo, descripcion, descripcion_cantidad_letra, es_moneda_base, id_usr, f_r, f_m) VALUES
  (1, 'MXN', 'Peso mexicano', 'M.N.', 0, 1, NOW(3), NOW(3)), (2, 'USD', 'Dolar americano', 'USD', 0, 1, NOW(3), NOW(3));
INSERT INTO BrameLix.c_Moneda (ID, id_Moneda) VALUES (1, 'MXN'), (2, 'USD');
INSERT IGNORE INTO BrameLix.c_formapago (id_formapago, descripcion) VALUES ('01', 'Efectivo'), ('03', 'Transferencia electronica de fondos'),
  ('15', 'Condonacion');
INSERT INTO BrameLix.asociados (id_asociado, clave_asociado, id_tipo_asociado, razon_social, rfc, id_moneda, regimen_fiscal, uso_cfdi, id_usr, f_r, f_m) VALUES
  (1, 'PG', 1, 'PUBLICO EN GENERAL', 'XAXX010101000', 1, '616', 'S01', 1, NOW(3), NOW(3)),
  (2, 'C100', 1, 'XOCHITL CASAS CHAVEZ', 'CACX7605101P8', 1, '612', 'G03', 1, NOW(3), NOW(3));
INSERT INTO BrameLix.asociados_direcciones (id_asociado, id_direccion, tipo_direccion, calle, numero_exterior, colonia, municipio, estado, pais,
  codigo_postal, email, id_usr, f_r, f_m) VALUES
  (1, 1, 1, 'Hidalgo', '100', 'Centro', 'Monterrey', 'Nuevo Leon', 'Mexico', '64000', '', 1, NOW(3), NOW(3)),
  (2, 1, 1, 'Juarez', '5', 'Centro', 'San Pedro', 'Nuevo Leon', 'Mexico', '66230', 'xochitl.casas@correo.local', 1, NOW(3), NOW(3));

CREATE TEMPORARY TABLE Timbradas (id_cfd INT, tipo_cfd INT, nota INT, tipo CHAR(1), mon INT, tc DECIMAL(18,6), sub DECIMAL(18,6), iva DECIMAL(18,6), ieps DECIMAL(18,6),
  fecha DATETIME, uuid VARCHAR(50));
INSERT INTO Timbradas VALUES (1, 1, 0, 'I', 1, 1, 750, 120, 12, '2026-11-01 10:05:00', '6F1D2C3B-4A59-4E8F-9D7C-1B2A3C4D5E01'),
  (2, 1, 1, 'E', 1, 1, 100, 16, 0, '2026-11-20 11:05:00', '6F1D2C3B-4A59-4E8F-9D7C-1B2A3C4D5E02'),
  (3, 4, 2, 'P', 1, 1, 0, 0, 0, '2026-11-05 12:05:00', '6F1D2C3B-4A59-4E8F-9D7C-1B2A3C4D5E03'),
  (4, 1, 0, 'I', 1, 1, 750, 120, 12, '2026-11-01 09:35:00', '6F1D2C3B-4A59-4E8F-9D7C-1B2A3C4D5E04'),
  (5, 1, 0, 'I', 1, 1, 750, 120, 12, '2026-11-02 09:35:00', '6F1D2C3B-4A59-4E8F-9D7C-1B2A3C4D5E05'),
  (6, 1, 0, 'I', 2, 17.25, 750, 120, 12, '2026-11-03 10:05:00', '6F1D2C3B-4A59-4E8F-9D7C-1B2A3C4D5E06');
INSERT INTO BrameLix.cfd (id_cfd, tipo_cfd, es_nota_credito, id_compania, id_asociado, id_moneda, version, serie, folio, fecha, cadena_original, sello,
  numero_certificado, tipo_cambio, sub_total, descuento, total, metodo_de_pago, forma_de_pago, tipo_de_comprobante, pago_en_parcialidades, esta_cancelado,
  esta_timbrado, saldo_pendiente, timbre_id, lugar_expedicion, regimen_fiscal, id_UsoCFDI, Moneda, Exportacion, id_usr, f_r, f_m)
  SELECT t.id_cfd, t.tipo_cfd, t.nota, 1, 2, t.mon, '4.0', 'A', t.id_cfd, t.fecha, CONCAT('||4.0|A|', t.id_cfd, '||'), 'c2VsbG8=', '30001000000400002434',
    t.tc, t.sub, 0, t.sub + t.iva + t.ieps, IF(t.tipo = 'P', '', 'PUE'), IF(t.tipo = 'P', '', '03'), t.tipo, 0, 0, 1, IF(t.tipo = 'I', t.sub + t.iva + t.ieps, 0),
    CONCAT('REF', t.id_cfd), '64000', '601', IF(t.tipo = 'P', 'CP01', 'G03'), IF(t.tipo = 'P', 'XXX', IF(t.mon = 2, 'USD', 'MXN')), '01', 1, t.fecha, t.fecha FROM Timbradas t;
INSERT INTO BrameLix.cfd_datos_extra (id_cfd) SELECT t.id_cfd FROM Timbradas t;
INSERT INTO BrameLix.cfd_emisor (id_cfd, rfc, nombre, calle, numero_exterior, colonia, municipio, estado, pais, codigo_postal, id_usr, f_r, f_m)
  SELECT t.id_cfd, 'CNO010101AB1', 'CABLE DEL NORTE', 'Hidalgo', '100', 'Centro', 'Monterrey', 'Nuevo Leon', 'Mexico', '64000', 1, t.fecha, t.fecha FROM Timbradas t;
INSERT INTO BrameLix.cfd_receptor (id_cfd, rfc, nombre, calle, numero_exterior, colonia, municipio, estado, pais, codigo_postal, regimen_fiscal, UsoCFDI, id_usr, f_r, f_m)
  SELECT t.id_cfd, 'CACX7605101P8', 'XOCHITL CASAS CHAVEZ', 'Juarez', '5', 'Centro', 'San Pedro', 'Nuevo Leon', 'Mexico', '66230', '612',
    IF(t.tipo = 'P', 'CP01', 'G03'), 1, t.fecha, t.fecha FROM Timbradas t;
INSERT INTO BrameLix.cfd_conceptos (id_cfd, id_registro_concepto, cantidad, descripcion, valor_unitario, importe, descuento, trasladar_iva, tasa_iva, importe_ivatras,
  id_ClaveProdServ, id_unidad_medida, ObjetoImp, id_usr, f_r, f_m)
  SELECT t.id_cfd, 1, 1, CASE t.tipo WHEN 'E' THEN 'Bonificacion por falla en el servicio' WHEN 'P' THEN 'Pago' ELSE 'Servicios del mes' END,
    t.sub, t.sub, 0, IF(t.iva > 0, 1, 0), IF(t.iva > 0, 16, 0), t.iva, IF(t.tipo = 'I', '81112101', '84111506'), IF(t.tipo = 'I', 'E48', 'ACT'),
    IF(t.tipo = 'P', '01', '02'), 1, t.fecha, t.fecha FROM Timbradas t;
INSERT INTO BrameLix.cfd_impuestos (id_cfd, total_impuestos_retenidos, total_impuestos_trasladados, id_usr, f_r, f_m)
  SELECT t.id_cfd, 0, t.iva + t.ieps, 1, t.fecha, t.fecha FROM Timbradas t;
INSERT INTO BrameLix.cfd_datos_timbre (id_cfd, uuid, sello_sat, fecha_timbrado, version_timbre, imagen_QR, numero_certificado_sat, id_usr, f_r, f_m)
  SELECT t.id_cfd, t.uuid, 'U2VsbG9TQVQ=', t.fecha, '1.1', X'010203', '30001000000500003456', 1, t.fecha, t.fecha FROM Timbradas t;
INSERT INTO BrameLix.CFD_archivos (id_cfd, archivo_XML, archivo_PDF, id_usr, f_r, f_m)
  SELECT t.id_cfd, CONCAT('<?xml version="1.0" encoding="utf-8"?><cfdi:Comprobante xmlns:cfdi="http://www.sat.gob.mx/cfd/4" Version="4.0" Serie="A" Folio="',
    t.id_cfd, '" Total="', t.sub + t.iva + t.ieps, '" TipoDeComprobante="', t.tipo, '" Sello="c2VsbG8="><cfdi:Emisor Rfc="CNO010101AB1" />',
    '<cfdi:Receptor Rfc="CACX7605101P8" /></cfdi:Comprobante>'),
    X'255044462d312e340a312030206f626a0a3c3c202f54797065202f436174616c6f67202f5061676573203220302052203e3e0a656e646f626a0a322030206f626a0a3c3c202f54797065202f5061676573202f4b696473205b33203020525d202f436f756e742031203e3e0a656e646f626a0a332030206f626a0a3c3c202f54797065202f50616765202f506172656e74203220302052202f4d65646961426f78205b30203020363132203739325d202f436f6e74656e7473203420302052202f5265736f7572636573203c3c202f466f6e74203c3c202f4631203520302052203e3e203e3e203e3e0a656e646f626a0a342030206f626a0a3c3c202f4c656e677468203638203e3e0a73747265616d0a4254202f4631203134205466203732203732302054642028436f6d70726f62616e74652066697363616c2074696d627261646f206465207072756562612920546a2045540a656e6473747265616d0a656e646f626a0a352030206f626a0a3c3c202f54797065202f466f6e74202f53756274797065202f5479706531202f42617365466f6e74202f48656c766574696361203e3e0a656e646f626a0a787265660a3020360a303030303030303030302036353533352066200a30303030303030303039203030303030206e200a30303030303030303538203030303030206e200a30303030303030313135203030303030206e200a30303030303030323431203030303030206e200a30303030303030333539203030303030206e200a747261696c65720a3c3c202f53697a652036202f526f6f74203120302052203e3e0a7374617274787265660a3432390a2525454f460a',
    1, t.fecha, t.fecha FROM Timbradas t;
DROP TEMPORARY TABLE Timbradas;
