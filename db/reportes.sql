-- Tables that only the report table adapters (BrameLix.Reportes, DataSet BrameLixi) or the BRL classes added beside
-- the given ones name; loaded after bramelix.sql, so IF NOT EXISTS leaves a table it already makes as it is.

CREATE TABLE IF NOT EXISTS c_UsoCFDI (id_UsoCFDI varchar(10) NOT NULL PRIMARY KEY, descripcion varchar(255));
CREATE TABLE IF NOT EXISTS c_RegimenFiscal (id_RegimenFiscal varchar(10) NOT NULL PRIMARY KEY, descripcion varchar(255));
CREATE TABLE IF NOT EXISTS CFD_CCE (id_cfd int NOT NULL PRIMARY KEY, Version varchar(10), MotivoTraslado varchar(10), TipoOperacion varchar(10),
  ClaveDePedimento varchar(10), CertificadoOrigen int, NumCertificadoOrigen varchar(50), NumeroExportadorConfiable varchar(50),
  Incoterm varchar(10), Subdivision int, Observaciones varchar(1000), TipoCambioUSD decimal(18,6), TotalUSD decimal(18,6));
CREATE TABLE IF NOT EXISTS CFD_CCE_Mercancia (id_cfd int NOT NULL, id_registro int NOT NULL, NoIdentificacion varchar(100),
  FraccionArancelaria varchar(20), CantidadAduana decimal(18,6), UnidadAduana varchar(10), ValorUnitarioAduana decimal(18,6),
  ValorDolares decimal(18,6), PRIMARY KEY (id_cfd, id_registro));
CREATE TABLE IF NOT EXISTS CCE_Descripcion (id_cfd int NOT NULL, id_registro int NOT NULL, id_descripcion int NOT NULL, Marca varchar(50),
  Modelo varchar(100), SubModelo varchar(50), NumeroSerie varchar(50), PRIMARY KEY (id_cfd, id_registro, id_descripcion));
CREATE TABLE IF NOT EXISTS cfd_otros_impuestos (id_cfd int NOT NULL, id_registro int NOT NULL, tipo_impuesto int, impuesto varchar(50),
  tasa decimal(18,6), importe decimal(18,6), id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL,
  PRIMARY KEY (id_cfd, id_registro));
CREATE TABLE IF NOT EXISTS cfd_cp_TipoFigura (id_cp int NOT NULL, id_TFigura int NOT NULL, TipoFigura varchar(10), RFCFigura varchar(20),
  NumLicencia varchar(50), NombreFigura varchar(255), NumRegIdTribFigura varchar(50), ResidenciaFiscalFigura varchar(10),
  Calle varchar(255), NumeroExterior varchar(50), NumeroInterior varchar(50), Colonia varchar(255), Localidad varchar(255),
  Referencia varchar(255), Municipio varchar(255), Estado varchar(255), Pais varchar(255), CodigoPostal varchar(20),
  PRIMARY KEY (id_cp, id_TFigura));
CREATE TABLE IF NOT EXISTS cfd_cp_Remolques (id_cp int NOT NULL, id_merc int NOT NULL, id_autotransporte int NOT NULL,
  SubTipoRem varchar(20), Placa varchar(20), KEY (id_cp));
