-- Efac_login: login database (usuarios as UsuariosLogin.cs and UIUtileriasUIL.cs use it), in MariaDB's dialect.
CREATE TABLE usuarios (id_usuario int NOT NULL AUTO_INCREMENT PRIMARY KEY, base_de_datos varchar(255), usuario varchar(255),
  clave_acceso varchar(255), nombre varchar(255), esta_suspendido int DEFAULT 0, email varchar(255),
  id_usr int NOT NULL, f_r datetime(3) NOT NULL, f_m datetime(3) NOT NULL, KEY (usuario));
INSERT INTO usuarios (id_usuario, base_de_datos, usuario, clave_acceso, nombre, esta_suspendido, email, id_usr, f_r, f_m)
  VALUES (1, 'BrameLix', 'sa', 'sa', 'sa', 0, NULL, 1, NOW(3), NOW(3));
