-- Database, user and tables that the main window reads; loading it again changes nothing.
CREATE DATABASE IF NOT EXISTS story_db CHARACTER SET utf8mb4;

CREATE USER IF NOT EXISTS 'story_user'@'127.0.0.1' IDENTIFIED BY 'story_pass';
CREATE USER IF NOT EXISTS 'story_user'@'localhost' IDENTIFIED BY 'story_pass';
GRANT ALL PRIVILEGES ON story_db.* TO 'story_user'@'127.0.0.1';
GRANT ALL PRIVILEGES ON story_db.* TO 'story_user'@'localhost';

USE story_db;

CREATE TABLE IF NOT EXISTS stories (
    id INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(255) NOT NULL,
    update_at DATETIME
);

-- preview holds the paragraph HTML that ConfigSystem.SaveHTML writes.
CREATE TABLE IF NOT EXISTS chapters (
    id INT AUTO_INCREMENT PRIMARY KEY,
    story_id INT NOT NULL,
    numchap INT,
    preview LONGTEXT
);
