-- BrameLix invoicing database (service "HL") in MariaDB's dialect; run with lower_case_table_names=1.
-- Columns as the code reads and writes them; audit = id_usr, f_r, f_m (NOT NULL).

CREATE TABLE usuarios (id_usuario int NOT NULL PRIMARY KEY, usuario varchar(255), clave_acceso varchar(255), nombre varchar(255),
  es_administrador int, esta_suspendido int DEFAULT 0, tipo_usuario int NULL, email varchar(255),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE usuarios_companias (id_usuario int NOT NULL, id_compania int NOT NULL,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_usuario, id_compania));
CREATE TABLE usuarios_sucursales (id_usuario int NOT NULL, id_compania int NOT NULL, id_sucursal int NOT NULL,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_usuario, id_compania, id_sucursal));
CREATE TABLE usuarios_contratos (id_usuario int NOT NULL, id_contrato int NOT NULL, id_compania int NULL,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_usuario, id_contrato));
CREATE TABLE usuarios_funcionalidades (id_usuario int NOT NULL, id_funcionalidad int NOT NULL,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_usuario, id_funcionalidad));
CREATE TABLE usuarios_funcionalidades_web (id_usuario int NOT NULL, id_funcionalidad int NOT NULL,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_usuario, id_funcionalidad));
CREATE TABLE funcionalidades (id_funcionalidad int NOT NULL PRIMARY KEY, descripcion varchar(255), id_grupo_funcionalidad int,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE funcionalidades_web (id_funcionalidad int NOT NULL PRIMARY KEY);
CREATE TABLE grupos_funcionalidades (id_grupo_funcionalidad int NOT NULL PRIMARY KEY, descripcion varchar(255), id_grupo_funcionalidad_sup int NULL,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE contrato_companias (id_contrato int NOT NULL, id_compania int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL,
  PRIMARY KEY (id_contrato, id_compania));
CREATE TABLE contratos (id_contrato int NOT NULL PRIMARY KEY);
CREATE TABLE asociados_usuarios (id_asociado int NOT NULL, id_usuario int NOT NULL, id_usuario_login int,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_asociado, id_usuario));
CREATE TABLE bitacora_actualizaciones (codigo_actualizacion varchar(100) NOT NULL PRIMARY KEY, major_version int, minor_version int,
  revision_version int, build_version int, version_actual int DEFAULT 0,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE parametros (id_compania int NOT NULL, id_sucursal int NOT NULL, parametro varchar(100) NOT NULL, descripcion varchar(1000),
  tipo_dato int NOT NULL DEFAULT 0, valor varchar(1000), archivo longblob NULL,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_compania, id_sucursal, parametro));

CREATE TABLE companias (id_compania int NOT NULL PRIMARY KEY, clave_compania varchar(50), razon_social varchar(255), rfc varchar(20),
  calle varchar(255), numero_exterior varchar(50), numero_interior varchar(50), entre_calles varchar(255), colonia varchar(255),
  localidad varchar(255), referencia varchar(255), municipio varchar(255), estado varchar(255), pais varchar(255), codigo_postal varchar(20),
  telefono varchar(50), fax varchar(50), email varchar(255), numero_aprobacion int NULL, ano_aprobacion int NULL,
  numero_certificado varchar(50), serie varchar(25), siguiente_folio int NULL, timbres_totales int NULL,
  `KEY` varchar(1000), password_KEY varchar(255), PFX varchar(1000), password_PFX varchar(255), CER varchar(1000),
  formato_factura varchar(1000), formato_remision varchar(1000), formato_factura_v2 varchar(1000), cuerpo_email_envio_facturas longtext,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE companias_archivos (id_compania int NOT NULL PRIMARY KEY, archivo_KEY longblob NULL, archivo_CER longblob NULL,
  archivo_PFX longblob NULL, formato_factura_v2 longblob NULL, archivo_formato_factura_Rdlc longblob NULL, archivo_formato_remision_RDLC longblob NULL,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE companias_archivos_rdlc (id_registro int NOT NULL, id_archivo int, id_compania int NOT NULL, id_tipo_archivo int,
  archivo longblob NULL, descripcion varchar(1000),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_compania, id_registro));
CREATE TABLE sucursales (id_compania int NOT NULL, id_sucursal int NOT NULL, clave_sucursal varchar(50), nombre varchar(255),
  calle varchar(255), numero_exterior varchar(50), numero_interior varchar(50), entre_calles varchar(255), colonia varchar(255),
  localidad varchar(255), referencia varchar(255), municipio varchar(255), estado varchar(255), pais varchar(255), codigo_postal varchar(20),
  telefono varchar(50), fax varchar(50), email varchar(255), numero_aprobacion int NULL, ano_aprobacion int NULL,
  numero_certificado varchar(50), serie varchar(25), siguiente_folio int NULL,
  `KEY` varchar(1000), password_KEY varchar(255), CER varchar(1000), PFX varchar(1000) NULL, password_PFX varchar(255) NULL,
  formato_factura varchar(1000), formato_remision varchar(1000), formato_factura_v2 varchar(1000), cuerpo_email_envio_facturas longtext,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_compania, id_sucursal));
CREATE TABLE sucursales_archivos (id_compania int NOT NULL, id_sucursal int NOT NULL, archivo_KEY longblob NULL, archivo_CER longblob NULL,
  archivo_PFX longblob NULL, archivo_formato_factura_rdlc longblob NULL, archivo_formato_remision_rdlc longblob NULL, formato_factura_v2 longblob NULL,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_compania, id_sucursal));
CREATE TABLE regimenes_fiscales (id_regimen int NOT NULL, id_compania int NOT NULL, regimen varchar(255), es_regimen_base tinyint(1),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_compania, id_regimen));
CREATE TABLE certificados_sat (numero_serie varchar(50) NOT NULL PRIMARY KEY, fecha_inicial datetime(3) NOT NULL, fecha_final datetime(3) NOT NULL,
  rfc varchar(20), estatus varchar(10), id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE folios_sat (rfc varchar(20) NOT NULL, numero_aprobacion int NOT NULL, ano_aprobacion int NOT NULL, serie varchar(25) NOT NULL,
  folio_inicial int NOT NULL, folio_final int, id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL,
  PRIMARY KEY (rfc, numero_aprobacion, ano_aprobacion, serie, folio_inicial));
CREATE TABLE plantillas_xsd_base (id_plantilla_xsd_base int NOT NULL PRIMARY KEY, descripcion varchar(1000), tipo_plantilla int, cadena_xsd longtext,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE plantillas_xsd_asignadas (id_plantilla_xsd int NOT NULL PRIMARY KEY, fecha_desde datetime(3) NOT NULL, fecha_hasta datetime(3) NULL,
  descripcion varchar(1000), tipo_plantilla int, cadena_xsd longtext, id_compania int NULL, id_sucursal int NULL, id_asociado int NULL,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE plantillas_xml (id_plantilla_xsd_base int NOT NULL, id_plantilla_xml int NOT NULL, descripcion varchar(1000), cadena_xml longtext,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_plantilla_xsd_base, id_plantilla_xml));
CREATE TABLE plantillas_xml_asignadas (id_plantilla_xsd_base int NOT NULL, id_plantilla_xml int NOT NULL, tipo_plantilla int NOT NULL,
  fecha_desde datetime(3) NOT NULL, fecha_hasta datetime(3) NULL, cadena_xml longtext, id_compania int NULL, id_sucursal int NULL, id_asociado int NULL,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, KEY (tipo_plantilla, fecha_desde));

CREATE TABLE asociados (id_asociado int NOT NULL PRIMARY KEY, clave_asociado varchar(50), id_tipo_asociado int, razon_social varchar(255),
  rfc varchar(20), id_moneda int, periodo_de_pago varchar(50), tiempo_de_pago varchar(50), condiciones_de_pago varchar(255),
  numero_cuenta varchar(50), metodo_de_pago varchar(50), forma_pago varchar(50), CER varchar(1000), precio_lista int NULL,
  regimen_fiscal varchar(50), periodo_vencimiento varchar(50), uso_cfdi varchar(50), id_compania int NULL,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE asociados_direcciones (id_asociado int NOT NULL, id_direccion int NOT NULL, tipo_direccion int,
  calle varchar(255), numero_exterior varchar(50), numero_interior varchar(50), entre_calles varchar(255), colonia varchar(255),
  localidad varchar(255), referencia varchar(255), municipio varchar(255), estado varchar(255), pais varchar(255), codigo_postal varchar(20),
  telefono varchar(50), fax varchar(50), email varchar(255), residencia_fiscal varchar(50), num_reg_tributario varchar(50),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_asociado, id_direccion));
CREATE TABLE asociados_cuentas (id_asociado int NOT NULL, id_cuenta int NOT NULL, tipo_cuenta int, es_cuenta_base tinyint(1),
  descripcion varchar(255), numero_cuenta varchar(50),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_asociado, id_cuenta));
CREATE TABLE asociados_archivos (id_asociado int NOT NULL PRIMARY KEY, archivo_CER longblob NULL,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE monedas (id_moneda int NOT NULL PRIMARY KEY, codigo varchar(10), descripcion varchar(255), color varchar(50),
  descripcion_cantidad_letra varchar(255), es_moneda_base int, id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE tipos_cambio (id_moneda int NOT NULL, fecha_desde date NOT NULL, factor_conversion decimal(18,6),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_moneda, fecha_desde));
CREATE TABLE c_Moneda (ID int NOT NULL PRIMARY KEY, id_Moneda varchar(10));
CREATE TABLE unidades_medida (id_unidad_medida int NOT NULL PRIMARY KEY, id_compania int, Nombre varchar(255), id_ClaveUnidad varchar(10),
  tipo_unidad_medida int, simbolo varchar(50), descripcion varchar(1000), patron_de_medida varchar(255), magnitud varchar(255),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE productos (id_compania int NOT NULL, id_producto int NOT NULL, numero_identificacion varchar(100), descripcion varchar(1000),
  es_importado int, id_moneda int, id_unidad_medida varchar(50), precio_lista_1 decimal(18,6), precio_lista_2 decimal(18,6),
  precio_lista_3 decimal(18,6), precio_lista_4 decimal(18,6), precio_lista_5 decimal(18,6), trasladar_iva int, trasladar_ieps int,
  porcentaje_ieps_trasladado decimal(18,6) NULL, porcentaje_iva_trasladado decimal(18,6) NULL, porcentaje_iva_retencion decimal(18,6) NULL,
  porcentaje_isr_retencion decimal(18,6) NULL, retener_iva int, retener_isr int, constante_ieps decimal(18,6) NULL, gasolina int NULL,
  CodigoSat varchar(20), ClaveUnidadSat varchar(10), ObjetoImp varchar(10), tasa_cuota decimal(18,6), FactorIEPS varchar(10),
  FactorIVARet varchar(10), FactorISRRet varchar(10), importe_iva_traslado decimal(18,6), importe_ieps_traslado decimal(18,6),
  importe_iva_retenido decimal(18,6), importe_isr_retenido decimal(18,6),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_compania, id_producto));
CREATE TABLE ProductosCP (id_producto int NOT NULL, id_compania int NOT NULL, BienesTransp varchar(50), Longitud varchar(50), Ancho varchar(50),
  Altura varchar(50), Volumen varchar(50), Peso varchar(50), UnidadPeso varchar(50), MaterialPeligroso varchar(10),
  CveMaterialPeligroso varchar(50), DescMaterialPeligroso varchar(1000), Embalaje varchar(50), DescripcionEmbalaje varchar(1000),
  PRIMARY KEY (id_compania, id_producto));

CREATE TABLE cfd (id_cfd int NOT NULL PRIMARY KEY, tipo_cfd int NOT NULL, es_nota_credito int, id_compania int NOT NULL, id_sucursal int NULL,
  id_asociado int NOT NULL, id_moneda int NOT NULL, version varchar(10), serie varchar(25), folio int, fecha datetime(3) NOT NULL,
  cadena_original longtext, sello longtext, numero_aprobacion int, ano_aprobacion int, numero_certificado varchar(50), certificado longtext,
  tipo_cambio decimal(18,6), condiciones_de_pago varchar(1000), sub_total decimal(18,6), descuento decimal(18,6), motivo_descuento varchar(1000),
  total decimal(18,6), metodo_de_pago varchar(50), forma_de_pago varchar(50), tipo_de_comprobante varchar(10), numero_cuenta varchar(50),
  pago_en_parcialidades tinyint(1), esta_cancelado int DEFAULT 0, fecha_cancelacion datetime(3) NULL, motivo_cancelacion varchar(1000) NULL,
  estatus_cancelacion varchar(255) NULL, esta_timbrado int DEFAULT 0, saldo_pendiente decimal(18,6), fecha_vencimiento datetime(3) NULL,
  timbre_id varchar(100), uuid_relacionado varchar(100) NULL,
  lugar_expedicion varchar(20) NULL, regimen_fiscal varchar(50) NULL, id_UsoCFDI varchar(10) NULL, Moneda varchar(10) NULL,
  Exportacion varchar(10) NULL, Periodicidad varchar(10) NULL, Meses varchar(10) NULL, Anio varchar(10) NULL, tipo_relacion varchar(10) NULL,
  comentarios varchar(1000) NULL, id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL,
  KEY (id_compania, id_sucursal), KEY (id_asociado));
CREATE TABLE cfd_datos_extra (id_cfd int NOT NULL PRIMARY KEY, cadena1 varchar(1000), cadena2 varchar(1000), cadena3 varchar(1000),
  cadena4 varchar(1000), cadena5 varchar(1000));
CREATE TABLE cfd_emisor (id_cfd int NOT NULL PRIMARY KEY, rfc varchar(20), nombre varchar(255),
  calle varchar(255), numero_exterior varchar(50), numero_interior varchar(50), colonia varchar(255), localidad varchar(255),
  referencia varchar(255), municipio varchar(255), estado varchar(255), pais varchar(255), codigo_postal varchar(20),
  calle_expedido_en varchar(255), numero_exterior_expedido_en varchar(50), numero_interior_expedido_en varchar(50), colonia_expedido_en varchar(255),
  localidad_expedido_en varchar(255), referencia_expedido_en varchar(255), municipio_expedido_en varchar(255), estado_expedido_en varchar(255),
  pais_expedido_en varchar(255), codigo_postal_expedido_en varchar(20),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE cfd_receptor (id_cfd int NOT NULL PRIMARY KEY, rfc varchar(20), nombre varchar(255),
  calle varchar(255), numero_exterior varchar(50), numero_interior varchar(50), colonia varchar(255), localidad varchar(255),
  referencia varchar(255), municipio varchar(255), estado varchar(255), pais varchar(255), codigo_postal varchar(20),
  regimen_fiscal varchar(50), UsoCFDI varchar(10), residencia_fiscal varchar(50), num_reg_tributario varchar(50),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE cfd_direcciones_entrega (id_cfd int NOT NULL PRIMARY KEY,
  calle varchar(255), numero_exterior varchar(50), numero_interior varchar(50), colonia varchar(255), localidad varchar(255),
  referencia varchar(255), municipio varchar(255), estado varchar(255), pais varchar(255), codigo_postal varchar(20),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE cfd_conceptos (id_cfd int NOT NULL, id_registro_concepto int NOT NULL, cantidad decimal(18,6), unidad_medida varchar(50),
  UnidadDesc varchar(255), numero_identificacion varchar(100), descripcion varchar(1000), observaciones varchar(1000),
  valor_unitario decimal(18,6), porcentaje_descuento decimal(18,6), descuento decimal(18,6), importe decimal(18,6),
  trasladar_iva int, trasladar_ieps int, retener_iva int, retener_isr int, cuenta_predial varchar(150),
  tasa_iva decimal(18,6), tasa_ieps decimal(18,6), TasaIvaRet decimal(18,6), Tasa_ISR decimal(18,6),
  factorTrasIva varchar(10) NULL, factorTrasIeps varchar(10) NULL, factorRetIva varchar(10) NULL, factorRetIsr varchar(10) NULL,
  importe_ivatras decimal(18,6) NULL, importe_iepstras decimal(18,6) NULL, importe_ivaret decimal(18,6) NULL, importe_isrret decimal(18,6) NULL,
  id_ClaveProdServ varchar(20) NULL, id_unidad_medida varchar(20) NULL, DescProdServ varchar(1000), ObjetoImp varchar(10), CuentaTerceros int,
  ClaveProdServ varchar(20) NULL, IVATRAS_TasaOCuota decimal(18,6) NULL, IEPSTRAS_TasaOCuota decimal(18,6) NULL,
  IVATRAS_TipoFactor varchar(10) NULL, IEPSTRAS_TipoFactor varchar(10) NULL, IVARET_TipoFactor varchar(10) NULL, ISRRET_TipoFactor varchar(10) NULL,
  IVATRAS_Importe decimal(18,6) NULL, IEPSTRAS_Importe decimal(18,6) NULL, IVARET_Importe decimal(18,6) NULL, ISRRET_Importe decimal(18,6) NULL,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_cfd, id_registro_concepto));
CREATE TABLE cfd_conceptos_aduanas (id_cfd int NOT NULL, id_registro_concepto int NOT NULL, id_registro_aduana int NOT NULL,
  numero varchar(50), fecha date, aduana varchar(255), id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL,
  PRIMARY KEY (id_cfd, id_registro_concepto, id_registro_aduana));
CREATE TABLE cfd_conceptos_partes (id_cfd int NOT NULL, id_registro_concepto int NOT NULL, id_registro_parte int NOT NULL,
  cantidad decimal(18,6), unidad_medida varchar(50), numero_identificacion varchar(100), descripcion varchar(1000),
  valor_unitario decimal(18,6), importe decimal(18,6), id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL,
  PRIMARY KEY (id_cfd, id_registro_concepto, id_registro_parte));
CREATE TABLE cfd_conceptos_partes_aduanas (id_cfd int NOT NULL, id_registro_concepto int NOT NULL, id_registro_parte int NOT NULL,
  id_registro_aduana int NOT NULL, numero varchar(50), fecha date, aduana varchar(255),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL,
  PRIMARY KEY (id_cfd, id_registro_concepto, id_registro_parte, id_registro_aduana));
CREATE TABLE cfd_conceptos_complemento (id_cfd int NOT NULL, id_registro_concepto int NOT NULL, xml_complemento longtext,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_cfd, id_registro_concepto));
CREATE TABLE cfd_impuestos (id_cfd int NOT NULL PRIMARY KEY, total_impuestos_retenidos decimal(18,6), total_impuestos_trasladados decimal(18,6),
  total_otros_impuestos_retenidos decimal(18,6), total_otros_impuestos_trasladados decimal(18,6),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE cfd_impuestos_traslados (id_cfd int NOT NULL, id_registro_traslado int NOT NULL, impuesto varchar(10), tasa decimal(18,6),
  importe decimal(18,6), base decimal(18,6), factorTrasIva varchar(10),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_cfd, id_registro_traslado));
CREATE TABLE cfd_impuestos_retenciones (id_cfd int NOT NULL, id_registro_retencion int NOT NULL, impuesto varchar(10), tasa decimal(18,6),
  importe decimal(18,6), base decimal(18,6), factorRetIva varchar(10),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_cfd, id_registro_retencion));
CREATE TABLE cfd_complemento (id_cfd int NOT NULL PRIMARY KEY, xml_complemento longtext,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE cfd_addenda (id_cfd int NOT NULL PRIMARY KEY, xml_addenda longtext,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE CFD_archivos (id_cfd int NOT NULL PRIMARY KEY, archivo_XML longblob, archivo_PDF longblob NULL,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE cfd_datos_timbre (id_cfd int NOT NULL PRIMARY KEY, uuid varchar(50), sello_sat longtext, fecha_timbrado datetime(3),
  version_timbre varchar(10), imagen_QR longblob NULL, cadena_original longtext, numero_certificado_sat varchar(50), acuse_recibo longtext,
  total decimal(18,6) NULL, id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, KEY (uuid));
CREATE TABLE cfd_plantillas_xsd (id_cfd int NOT NULL, id_plantilla_xsd int NOT NULL, xml_plantilla longtext,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_cfd, id_plantilla_xsd));
CREATE TABLE cfd_regimenes_fiscales (id_cfd int NOT NULL, id_regimen int NOT NULL, regimen varchar(255),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_cfd, id_regimen));
CREATE TABLE cfd_uuid_relacionados (id_cfd int NOT NULL, IdRegistro int NOT NULL AUTO_INCREMENT, TipoRelacion int, UUID varchar(50),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_cfd, IdRegistro), KEY (IdRegistro));
CREATE TABLE cfd_factoraje (id_cfd int NOT NULL, id_registro_factoraje int NOT NULL, uuid varchar(50), monto decimal(18,6),
  saldo_anterior decimal(18,6), importe_pagado decimal(18,6), saldo_nuevo decimal(18,6), moneda varchar(10), forma_pago varchar(50),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_cfd, id_registro_factoraje));
CREATE TABLE cfd_pagos (id_cfd int NOT NULL, id_pago int NOT NULL, id_cfd_generado int NULL, saldo_anterior decimal(18,6), monto decimal(18,6),
  saldo_nuevo decimal(18,6), MontoOriginal decimal(18,6), MontoTotalOriginal decimal(18,6), descripcion_de_pago varchar(1000),
  tipo_de_pago varchar(100), numero_cheque varchar(100) NULL, referencia_cheque varchar(255) NULL, esta_cancelado int DEFAULT 0,
  motivo_cancelacion varchar(1000) NULL, fecha_cancelacion datetime(3) NULL, fecha_pago datetime(3), num_parcialidad int,
  banco_ordenante varchar(255), cuenta_ordenante varchar(50), id_Moneda varchar(10), tipo_cambio decimal(18,6), tipo_cambio_dr decimal(18,6),
  cuenta_receptor varchar(50), rfc_ordenante varchar(20), rfc_receptor varchar(20), tipo_cadena_pago varchar(10),
  certificado_pago longtext, cadena_pago longtext, sello_pago longtext,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_cfd, id_pago), KEY (id_cfd_generado));
CREATE TABLE cfd_pagos_totales (id_cfd_generado int NOT NULL PRIMARY KEY, TotalRetencionesIVA decimal(18,6), TotalRetencionesISR decimal(18,6),
  TotalRetencionesIEPS decimal(18,6), TotalTrasladosBaseIVA16 decimal(18,6), TotalTrasladosImpuestoIVA16 decimal(18,6),
  TotalTrasladosBaseIVA8 decimal(18,6), TotalTrasladosImpuestoIVA8 decimal(18,6), TotalTrasladosBaseIVA0 decimal(18,6),
  TotalTrasladosImpuestoIVA0 decimal(18,6), TotalTrasladosBaseIVAExento decimal(18,6),
  MontoTotalPagos decimal(18,6));
CREATE TABLE CFD_Metodos_Pago (clave varchar(10) NOT NULL PRIMARY KEY, Descripcion varchar(255));
INSERT INTO CFD_Metodos_Pago (clave, Descripcion) VALUES ('01', 'Efectivo'), ('02', 'Cheque nominativo'),
  ('03', 'Transferencia electronica de fondos'), ('04', 'Tarjeta de credito'), ('05', 'Monedero electronico'), ('06', 'Dinero electronico'),
  ('08', 'Vales de despensa'), ('12', 'Dacion en pago'), ('13', 'Pago por subrogacion'), ('14', 'Pago por consignacion'), ('15', 'Condonacion'),
  ('17', 'Compensacion'), ('23', 'Novacion'), ('24', 'Confusion'), ('25', 'Remision de deuda'), ('26', 'Prescripcion o caducidad'),
  ('27', 'A satisfaccion del acreedor'), ('28', 'Tarjeta de debito'), ('29', 'Tarjeta de servicios'), ('30', 'Aplicacion de anticipos'),
  ('31', 'Intermediario pagos'), ('99', 'Por definir');
CREATE TABLE c_formapago (id_formapago varchar(10) NOT NULL PRIMARY KEY, descripcion varchar(255));

CREATE TABLE cfd_cp_CartaPorte (id_cp int NOT NULL PRIMARY KEY, id_cfd int, Version decimal(18,6), TranspInternac varchar(10),
  PaisOrigenDestino varchar(10) NULL, EntradaSalidaMerc varchar(50), ViaEntradaSalida varchar(10), TotalDistRec decimal(18,6) NULL, KEY (id_cfd));
CREATE TABLE cfd_cp_Ubicaciones (id_cp int NOT NULL, id_ubicacion int NOT NULL DEFAULT 0, TipoEstacion varchar(10), DistanciaRecorrida decimal(18,6) NULL,
  TipoUbi varchar(20), IDUbicacion varchar(20), RFCRemDest varchar(20), NombreRemDest varchar(255), NumRegIdTrib varchar(50),
  ResidenciaFiscal varchar(10) NULL, NumEstacion varchar(50), NombreEstacion varchar(255), NavegacionTrafico varchar(50),
  FechaHoraSalidaLlegada varchar(50), Calle varchar(255), NumeroExterior varchar(50), NumeroInterior varchar(50), Colonia varchar(255),
  Localidad varchar(255), Referencia varchar(255), Municipio varchar(255), Estado varchar(255), Pais varchar(255) NULL, CodigoPostal varchar(20) NULL,
  PRIMARY KEY (id_cp, id_ubicacion));
CREATE TABLE cfd_cp_Mercancias (id_merc int NOT NULL PRIMARY KEY, id_cp int, PesoBrutoTotal decimal(18,6) NULL, UnidadPeso varchar(10),
  PesoNetoTotal decimal(18,6) NULL, NumTotalMercancias int NULL, CargoPorTasacion varchar(50), KEY (id_cp));
CREATE TABLE cfd_cp_Mercancia (id_cp int NOT NULL, id_merc int NOT NULL, id_mercancia int NOT NULL DEFAULT 0, BienesTransp varchar(50),
  ClaveSTCC varchar(50), Descripcion varchar(1000), Cantidad decimal(18,6) NULL, ClaveUnidad varchar(10), Unidad varchar(50),
  Dimensiones varchar(50), MaterialPeligroso int NULL, CveMaterialPeligroso varchar(50), Embalaje varchar(50), DescripEmbalaje varchar(1000),
  PesoEnKg decimal(18,6) NULL, ValorMercancia decimal(18,6), Moneda varchar(10), FraccionArancelaria varchar(50), UUIDComercioExt varchar(50),
  UnidadPeso varchar(10), PesoBruto decimal(18,6) NULL, PesoNeto decimal(18,6) NULL, PesoTara decimal(18,6) NULL, NumPiezas int NULL,
  PRIMARY KEY (id_cp, id_merc, id_mercancia));
CREATE TABLE cfd_cp_CantidadTransporta (id_cp int NOT NULL, id_merc int NOT NULL, id_mercancia int NOT NULL, id_CantTransp int NOT NULL DEFAULT 0,
  Cantidad decimal(18,6) NULL, IDOrigen varchar(20), IDDestino varchar(20), CvesTransporte varchar(10),
  PRIMARY KEY (id_cp, id_merc, id_mercancia, id_CantTransp));
CREATE TABLE cfd_cp_GuiaIdent (id_cp int NOT NULL, id_merc int NOT NULL, id_mercancia int NOT NULL, id_GuiaIdent int NOT NULL DEFAULT 0,
  Numero varchar(30), Descrip varchar(1000), Peso decimal(18,6) NULL, PRIMARY KEY (id_cp, id_merc, id_mercancia, id_GuiaIdent));
CREATE TABLE cfd_cp_Pedimentos (id_cp int NOT NULL, id_merc int NOT NULL, id_mercancia int NOT NULL, id_Ped int NOT NULL DEFAULT 0,
  Pedimento varchar(50), PRIMARY KEY (id_cp, id_merc, id_mercancia, id_Ped));
CREATE TABLE cfd_cp_Autotransporte (id_autotransporte int NOT NULL PRIMARY KEY, id_cp int, id_merc int, PermSCT varchar(20),
  NumPermisoSCT varchar(50), ConfigVeh varchar(20), PlacaVM varchar(20), AnioVehVM varchar(10), AseguraRespCivil varchar(255),
  PolizaRespCivil varchar(50), AseguraMedAmbiente varchar(255), PolizaMedAmbiente varchar(50), AseguraCarga varchar(255),
  PolizaCarga varchar(50), PrimaSeguro varchar(50), KEY (id_cp, id_merc));
CREATE TABLE cfd_cp_TMContenedor (id_cp int NOT NULL, id_merc int NOT NULL, id_transportemaritimo int NOT NULL, MatriculaContenedor varchar(20),
  TipoContenedor varchar(10), NumPrecinto varchar(50), KEY (id_cp));
CREATE TABLE cfd_cp_TransporteMaritimo (id_cp int NOT NULL, id_merc int NOT NULL, id_transportemaritimo int NOT NULL, PermSCT varchar(20),
  NumPermisoSCT varchar(50), NombreAseg varchar(255), NumPolizaSeguro varchar(50), TipoEmbarcacion varchar(20), Matricula varchar(50),
  NumeroOMI varchar(50), AnioEmbarcacion int, NombreEmbarc varchar(255), NacionalidadEmbarc varchar(10), UnidadesDeArqBruto decimal(18,6),
  TipoCarga varchar(20), NumCertITC varchar(50), Eslora decimal(18,6), Manga decimal(18,6), Calado decimal(18,6), LineaNaviera varchar(255),
  NombreAgenteNaviero varchar(255), NumAutorizacionNaviero varchar(50), NumViaje varchar(50), NumConocEmbarc varchar(50),
  PRIMARY KEY (id_cp, id_merc, id_transportemaritimo));
CREATE TABLE cfd_cp_ParteTransp (id_cp int NOT NULL, id_TFigura int NOT NULL, id_ParteTransp int NOT NULL DEFAULT 0, parteTransporte varchar(20),
  PRIMARY KEY (id_cp, id_TFigura, id_ParteTransp));
CREATE TABLE c_AutoTransporte (Id_AutoTransporte int NOT NULL PRIMARY KEY, PermisoSCT varchar(20), NumeroPermisoSCT varchar(50), Clave varchar(50),
  idSegRC int NULL, idSegMA int NULL, idSegCa int NULL, ConfiguracionVehicular varchar(20), Placa varchar(20), Anio varchar(10), Habilitado varchar(10));
CREATE TABLE c_Seguros (IdSeg int NOT NULL PRIMARY KEY, TipoSeg varchar(10), Aseg varchar(255), Pol varchar(50), PrimaSeg varchar(50));
CREATE TABLE c_TipoFigura (id_TFigura int NOT NULL PRIMARY KEY, Clave varchar(50), RFC varchar(20), Nombre varchar(255), NumerodeLicencia varchar(50),
  IdTributario varchar(50), ResidenciaFiscal varchar(10), Calle varchar(255), NumeroExterior varchar(50), NumeroInterior varchar(50),
  Colonia varchar(255), Localidad varchar(255), Referencia varchar(255), Municipio varchar(255), Estado varchar(255), Pais varchar(255),
  CodigoPostal varchar(20), TipoFigura int);

CREATE TABLE remisiones (id_remision int NOT NULL PRIMARY KEY, id_cfd_original int NULL, id_nota_credito int NULL, id_cfd int NULL,
  id_compania int NOT NULL, id_sucursal int NULL, id_asociado int NOT NULL, id_moneda int NOT NULL, folio int, clave_unica varchar(100),
  esta_facturado int, genero_nota_credito int, metodo_de_pago varchar(50), forma_de_pago varchar(50), condiciones_de_pago varchar(1000),
  numero_cuenta varchar(50), estatus int, sub_total decimal(18,6), descuento decimal(18,6), motivo_descuento varchar(1000),
  comentarios varchar(1000), total decimal(18,6), esta_cancelado int DEFAULT 0, motivo_cancelacion varchar(1000) NULL,
  fecha_cancelacion datetime(3) NULL, fecha_facturacion datetime(3) NULL, fecha_remision datetime(3) NOT NULL, enviar_correo int,
  regimen_fiscal varchar(50), id_UsoCFDI varchar(10), Moneda varchar(10), Exportacion varchar(10), Periodicidad varchar(10),
  Meses varchar(10), Anio varchar(10), tipo_cambio decimal(18,6),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, KEY (id_compania, id_sucursal, folio));
CREATE TABLE remisiones_conceptos (id_remision int NOT NULL, id_registro_concepto int NOT NULL, numero_identificacion varchar(100),
  descripcion varchar(1000), observaciones varchar(1000), cantidad decimal(18,6), cantidad_entregada decimal(18,6), precio_unitario decimal(18,6),
  unidad_medida varchar(50), trasladar_iva int, tasa_iva decimal(18,6), trasladar_ieps int, tasa_ieps decimal(18,6), tasa_iva_ret decimal(18,6),
  tasa_isr_ret decimal(18,6), retener_iva int, retener_isr int, descuento decimal(18,6), porcentaje_descuento decimal(18,6), importe decimal(18,6),
  es_gasolina int, Id_UnidadMedida varchar(20), Id_ClaveProd varchar(20), ObjetoImp varchar(10), factorTrasIva varchar(10),
  factorTrasIeps varchar(10), factorRetIva varchar(10), factorRetIsr varchar(10), importe_ivatras decimal(18,6), importe_iepstras decimal(18,6),
  importe_ivaret decimal(18,6), importe_isrret decimal(18,6),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_remision, id_registro_concepto));
CREATE TABLE remisiones_emisor (id_remision int NOT NULL PRIMARY KEY, rfc varchar(20), nombre varchar(255),
  calle varchar(255), numero_exterior varchar(50), numero_interior varchar(50), colonia varchar(255), localidad varchar(255),
  referencia varchar(255), municipio varchar(255), estado varchar(255), pais varchar(255), codigo_postal varchar(20),
  calle_expedido_en varchar(255), numero_exterior_expedido_en varchar(50), numero_interior_expedido_en varchar(50), colonia_expedido_en varchar(255),
  localidad_expedido_en varchar(255), referencia_expedido_en varchar(255), municipio_expedido_en varchar(255), estado_expedido_en varchar(255),
  pais_expedido_en varchar(255), codigo_postal_expedido_en varchar(20),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE remisiones_receptor (id_remision int NOT NULL PRIMARY KEY, rfc varchar(20), nombre varchar(255),
  calle varchar(255), numero_exterior varchar(50), numero_interior varchar(50), colonia varchar(255), localidad varchar(255),
  referencia varchar(255), municipio varchar(255), estado varchar(255), pais varchar(255), codigo_postal varchar(20),
  regimen_fiscal varchar(50), uso_cfdi varchar(10), id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE remisiones_direcciones_entrega (id_remision int NOT NULL PRIMARY KEY,
  calle varchar(255), numero_exterior varchar(50), numero_interior varchar(50), colonia varchar(255), localidad varchar(255),
  referencia varchar(255), municipio varchar(255), estado varchar(255), pais varchar(255), codigo_postal varchar(20),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE remisiones_impuestos (id_remision int NOT NULL PRIMARY KEY, total_impuestos_retenidos decimal(18,6),
  total_impuestos_trasladados decimal(18,6), total_otros_impuestos_retenidos decimal(18,6), total_otros_impuestos_trasladados decimal(18,6),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE remisiones_impuestos_traslados (id_remision int NOT NULL, id_registro_traslado int NOT NULL, id_registro_concepto int,
  impuesto varchar(10), tasa decimal(18,6), importe decimal(18,6), factorTrasIva varchar(10), factorTrasIeps varchar(10),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_remision, id_registro_traslado));
CREATE TABLE remisiones_impuestos_retenidos (id_remision int NOT NULL, id_registro_retencion int NOT NULL, id_registro_concepto int,
  impuesto varchar(10), tasa decimal(18,6), importe decimal(18,6),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_remision, id_registro_retencion));
CREATE TABLE remisiones_otros_impuestos (id_remision int NOT NULL, id_registro int NOT NULL, tipo_impuesto int, impuesto varchar(50),
  tasa decimal(18,6), importe decimal(18,6), incluye_iva int,
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, PRIMARY KEY (id_remision, id_registro));
CREATE TABLE remisiones_estatus (id_estatus int NOT NULL PRIMARY KEY, descripcion varchar(255),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL);
CREATE TABLE remisiones_cambios (id_registro int NOT NULL PRIMARY KEY, id_compania int, id_remision int, numero_transaccion int, id_estatus int,
  descripcion_cambio varchar(1000), id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL,
  KEY (id_remision));

DELIMITER //
CREATE PROCEDURE sp_ActualizarCancelacion(IN p_id_cfd int, IN p_id_pago int, IN p_monto decimal(18,6), IN p_saldo_anterior decimal(18,6),
  IN p_saldo_nuevo decimal(18,6), IN p_descripcion varchar(1000), IN p_id_usr int)
BEGIN
  UPDATE cfd_pagos SET esta_cancelado = 1, motivo_cancelacion = p_descripcion, fecha_cancelacion = NOW(3), id_usr = p_id_usr, f_m = NOW(3)
   WHERE id_cfd = p_id_cfd AND id_pago = p_id_pago AND esta_cancelado = 0;
  IF ROW_COUNT() > 0 THEN
    UPDATE cfd SET saldo_pendiente = IFNULL(saldo_pendiente, 0) - p_monto, id_usr = p_id_usr, f_m = NOW(3) WHERE id_cfd = p_id_cfd;
  END IF;
END //
DELIMITER ;

INSERT INTO usuarios (id_usuario, usuario, clave_acceso, nombre, es_administrador, esta_suspendido, email, id_usr, f_r, f_m)
  VALUES (1, 'sa', 'sa', 'sa', 1, 0, NULL, 1, NOW(3), NOW(3));
INSERT INTO parametros (id_compania, id_sucursal, parametro, descripcion, tipo_dato, valor, id_usr, f_r, f_m) VALUES
  (0, 0, 'TimbraPrueba', 'Timbrado de prueba (1 = si)', 1, '1', 1, NOW(3), NOW(3)),
  (0, 0, 'PAC', 'Timbrador (1 = TimbreFiscal, 2 = Elvovia, 3 = FEL)', 1, '1', 1, NOW(3), NOW(3)),
  (0, 0, 'VersionCFD', 'Version del CFD', 0, '4.0', 1, NOW(3), NOW(3)),
  (0, 0, 'VersionDefaultCFD', 'Version por omision (2 = 2.2, 3 = 3.3)', 1, '3', 1, NOW(3), NOW(3)),
  (0, 0, 'Direccion Timbrador', 'URL del servicio de timbrado', 0, 'http://127.0.0.1:18080/', 1, NOW(3), NOW(3)),
  (0, 0, 'URLPrueba', 'URL del portal de pruebas', 0, 'http://127.0.0.1:18080/', 1, NOW(3), NOW(3)),
  (0, 0, 'URLProduccion', 'URL del portal', 0, 'http://127.0.0.1:18080/', 1, NOW(3), NOW(3)),
  (0, 0, 'EMailServidorSMTP', 'Servidor SMTP', 0, '127.0.0.1', 1, NOW(3), NOW(3)),
  (0, 0, 'EMailNumeroPuerto', 'Puerto SMTP', 1, '2525', 1, NOW(3), NOW(3)),
  (0, 0, 'UsarSSL', 'Conexion SMTP (0 = sin SSL ni credenciales, 1 = SSL, 2 = credenciales sin SSL)', 1, '0', 1, NOW(3), NOW(3)),
  (0, 0, 'EMailDireccionRemitente', 'Remitente de correos', 0, 'facturacion@bramelix.local', 1, NOW(3), NOW(3)),
  (0, 0, 'EMailClaveAcceso', 'Clave del remitente', 0, 'local', 1, NOW(3), NOW(3)),
  (0, 0, 'EMailAsuntoUsuario', 'Asunto del correo de alta de usuario', 0, 'Alta de usuario', 1, NOW(3), NOW(3)),
  (0, 0, 'TasaIVARetener', 'Tasa de IVA a retener (%)', 2, '10.6667', 1, NOW(3), NOW(3)),
  (0, 0, 'TasaISRRetener', 'Tasa de ISR a retener (%)', 2, '10', 1, NOW(3), NOW(3));
